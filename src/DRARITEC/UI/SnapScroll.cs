/*
 * Turns a ScrollRect into a horizontal pager that moves content one page width at a time. A
 * finished drag becomes a single tweened step from where the drag began. When any tween ends, a
 * raycast at the screen center finds the focused PageView, PageChanged is raised, and the content
 * children are rotated so that page sits in the middle. Every tweened move sets _isScrolling, and
 * only UnlockScrolling clears it, so no further drag or step is accepted until a caller unlocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using DRARITEC.DormeNo.View;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Screen = UnityEngine.Screen;

namespace DRARITEC.UI
{
    public class SnapScroll : ScrollRect
    {
        private float _itemWidth = 287;
        private int _currentPage;

        private float _middle = 1;

        public int CurrentPage
        {
            get { return _currentPage; }

            private set
            {
                if (_currentPage == value) return;
                _currentPage = value;
            }
        }

        public int PagesCnt { get; private set; }

        [SerializeField] private bool _isLoop;

        public event Action<PageView> PageChanged;
        float saveContentPositionX;
        public event Action StartDrag;
        public event Action StartChangingPage;
        private bool _isScrolling;

        public bool CanDrag { get { return !_isScrolling; } }


        [SerializeField]
        private List<RectTransform> _pages;

        protected override void Awake()
        {
            base.Awake();
            // Each LayoutElement under content is a page and must carry a PageView. Indices follow
            // hierarchy order, and the page width comes from the first element's minWidth, so at
            // least one page is required.
            var layouts = content.GetComponentsInChildren<LayoutElement>();
            _pages = layouts.Select(elem=>elem.GetComponent<RectTransform>()).ToList();
            for (int i = 0; i < layouts.Length; i++)
            {
                var elem = layouts[i];
                var page = elem.GetComponent<PageView>();
                page.PageIndex = i;
            }
            PagesCnt = layouts.Length;
            _itemWidth = layouts[0].minWidth;
        }

        private void CalculateFocusedPage()
        {
            var page = DetectPage();
            if (page != null)
            {
                PageChanged(page);
                UpdateChild(page);
            }
        }

        public PageView DetectPage()
        {
            var pointer = new PointerEventData(EventSystem.current)
            {
                position = new Vector2(Screen.width / 2, Screen.height / 2)
            };

            List<RaycastResult> resultAppraisalList = new List<RaycastResult>();
            EventSystem.current.RaycastAll(pointer, resultAppraisalList);

            PageView page = null;
            resultAppraisalList.ForEach(hit =>
            {
                // When several hits carry a PageView, the last one in the list wins. Null means no
                // page lies under the screen center.
                var maybePage = hit.gameObject.transform.GetComponent<PageView>();
                if (maybePage != null)
                {
                    page = maybePage;
                }
            });
            return page;

        }

        private void UpdateChild(PageView page)
        {
            var index = page.transform.GetSiblingIndex();
            var childCnt = content.childCount;
            var layoutSelf = content.GetComponent<LayoutGroup>();
            var curAnchopPos = content.anchoredPosition;
            // The layout group is off while siblings are reordered, so it cannot reposition
            // children mid-loop.
            layoutSelf.enabled = false;

            // Each pass moves one end child to the other end until the page's sibling index equals
            // childCnt / 2, shifting content x by 1500 per move. Example: with 5 children and the
            // page at index 0, two moves put it at index 2 and shift x by -3000.
            for (int x = childCnt / 2; index != x; index = page.transform.GetSiblingIndex())
            {
                if (index < x)
                {
                    var child = content.GetChild(childCnt - 1);
                    child.transform.SetAsFirstSibling();
                    curAnchopPos.x -= 1500;
                }
                if (index > x)
                {
                    var child = content.GetChild(0);
                    child.transform.SetAsLastSibling();
                    curAnchopPos.x += 1500;
                }
            }
            content.anchoredPosition = new Vector2(curAnchopPos.x, curAnchopPos.y);
            layoutSelf.enabled = true;
        }

        protected override void Start()
        {
            base.Start();
            content.anchoredPosition = new Vector2(-_middle, content.anchoredPosition.y);
        }



        public bool ScrollByOne(bool forward, float delta = 0)
        {
            if (StartChangingPage != null) StartChangingPage();
            var canMove = true;
            if (_isScrolling) return false;
            _isScrolling = true;
            var sign = forward ? -1 : +1;
            // Example with width 287: content at -287 moving forward with delta 0 gives newX =
            // -574 and CurrentPage 2. With PagesCnt 2, the clamp resets newX to -287 and
            // CurrentPage to 1, and the call returns false.
            var newX = content.anchoredPosition.x + delta + (sign * _itemWidth);
            CurrentPage = (int)(newX / _itemWidth) * -1;
            if (CurrentPage < 0)
                canMove = false;

            if (CurrentPage > PagesCnt - 1)
            {
                newX = (PagesCnt - 1) * _itemWidth * -1;
                canMove = false;
            }
            CurrentPage = (int)(newX / _itemWidth) * -1;

            content.DOAnchorPos(new Vector2(newX, content.anchoredPosition.y), 0.5f).OnComplete(() =>
            {
                CalculateFocusedPage();
            });

            return canMove;
        }

        public void UnlockScrolling()
        {
            _isScrolling = false;
        }

        public void GoToPage(PageView page)
        {
            var rect = page.GetComponent<RectTransform>();
            CenterToItem(rect);
        }

        public void CenterToItem(RectTransform obj)
        {
            if (StartChangingPage != null) StartChangingPage();
            _isScrolling = true;
            var rectParent = transform.GetComponent<RectTransform>();
            // The content-to-target offset, measured in the scroll rect's local space, becomes the
            // new anchored position. y keeps its current value, so only x is tweened.
            Vector2 diff = rectParent.transform.InverseTransformPoint(content.position) - rectParent.transform.InverseTransformPoint(obj.position);
            diff.y = content.anchoredPosition.y;

            content.DOAnchorPos(diff, 0.5f).OnComplete(() =>
            {
                CalculateFocusedPage();
            });
        }

        private int _savePointerId;

        public override void OnBeginDrag(PointerEventData eventData)
        {
            if (_isScrolling) return;
            // Only the pointer that began the drag is followed, and OnDrag and OnEndDrag ignore
            // every other pointer.
            _savePointerId = eventData.pointerId;
            StartDrag();
            saveContentPositionX = content.anchoredPosition.x;
            base.OnBeginDrag(eventData);
        }

        public override void OnDrag(PointerEventData eventData)
        {
            if (eventData.pointerId != _savePointerId) return;
            base.OnDrag(eventData);
        }

        public override void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.pointerId != _savePointerId) return;
            if (_isScrolling) return;
            // Passing diff as delta cancels the drag, so the step lands one width from the start.
            // Example: a drag from -287 to -400 gives diff 113, which leads to a forward step to
            // -574. A zero diff causes no snap.
            float diff = saveContentPositionX - content.anchoredPosition.x;
            saveContentPositionX = 0;
            if (diff == 0) return;
            if (diff > 0)
                ScrollByOne(true, diff);
            else
                ScrollByOne(false, diff);
        }
    }
}
