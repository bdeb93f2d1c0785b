/*
 * Flies a UI item from each clicked collectable object into its slot on a progress bar. Awake
 * finds scene objects whose InteractiveObjectId is in _collectableObjTypes and listens for their
 * clicks. Each click unsubscribes that object so it counts once, activates the next entry of
 * _items at the object's screen position, plays _initFx on it and moves it to anchored position
 * zero. Items are taken in click order, so the order of _items decides which slot fills next.
 */
namespace DRARITEC.DormeNo.UI
{
    using System.Collections;
    using System.Linq;
    using DRARITEC.Generic.Extensions;
    using DG.Tweening;
    using UnityDI.SceneObjectBinding;
    using UnityEngine;

    public class CollectItemsProgressBar : SceneObject
    {
        [SerializeField]
        private AnimationCurve _xAnimationCurve;
        
        [SerializeField]
        private AnimationCurve _yAnimationCurve;
        
        [SerializeField]
        private GameObject _initFx;
        
        [SerializeField]
        private GameObject _toSlotFx;

        [SerializeField]
        private SceneInteractiveObjects[] _collectableObjTypes;
        
        [SerializeField]
        private RectTransform[] _items;

        private int _currentItemIndex;

        private UserInputClickInteractiveObject[] _interactiveObjects;

        public Camera Camera => Camera.main;

        public override void Awake()
        {
            base.Awake();
            _interactiveObjects = FindObjectsOfType<UserInputClickInteractiveObject>()
                .Where(o => _collectableObjTypes.Contains(o.InteractiveObjectId)).ToArray();
            foreach (var obj in _interactiveObjects)
            {
                obj.Clicked += UserInputInteractiveObjectOnClicked;
            }
        }
        
        private void UserInputInteractiveObjectOnClicked(UserInputClickInteractiveObject obj)
        {
            var screenPoint = Camera.WorldToScreenPoint(obj.transform.position);
            obj.Clicked -= UserInputInteractiveObjectOnClicked;
            
            var item = _items[_currentItemIndex].gameObject;

            item.gameObject.SetActive(true);
            item.transform.position = screenPoint;

            // Without keys in both curves a half-second DOTween move replaces the curved
            // coroutine.
            if (_xAnimationCurve.keys.Length == 0 || _yAnimationCurve.keys.Length == 0)
            {
                item.GetComponent<RectTransform>().DOAnchorPos(Vector2.zero, 0.5f); 
            }
            else
            {
                StartCoroutine(Move(item));
            }
            
            item.GetComponent<ClollectItemUi>().PlayFx(_initFx);
            
            _currentItemIndex++;
        }

        private IEnumerator Move(GameObject item)
        {
            var rectTransform = item.GetComponent<RectTransform>();
            var startPosition = rectTransform.anchoredPosition;
            // i runs from 0 to 1 by frame time, so the flight lasts about one second; each axis of
            // the straight-line point is scaled by its curve, e.g. at i = 0.5 from (200, 100) the
            // line gives (100, 50) and curve values 1 and 0.5 give (100, 25).
            for (float i = 0; i < 1; i += Time.deltaTime)
            {
                var newLinearPoint = Vector2.Lerp(startPosition, Vector2.zero, i);
                var point = new Vector2(
                    newLinearPoint.x * _xAnimationCurve.Evaluate(i),
                    newLinearPoint.y * _yAnimationCurve.Evaluate(i));
                rectTransform.anchoredPosition = point;
                yield return new WaitForEndOfFrame();
            }
            // The loop stops before i reaches 1, so the item is snapped into the slot before the
            // arrival effect plays.
            rectTransform.anchoredPosition = Vector2.zero;
            item.GetComponent<ClollectItemUi>().PlayFx(_toSlotFx);
        }
    }
}
