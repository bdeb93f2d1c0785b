/*
 * Scales the character down as the content grows, once per frame. A content scale of 1.8 gives 1 -
 * 1.8 / 9 = 0.8 on each axis.
 */
using UnityDI.SceneObjectBinding;
using UnityEngine;

namespace DRARITEC.DormeNo.UI
{
    public class CharacterZommListener : MonoBehaviour
    {

        [SerializeField]
        private RectTransform _character;

        [SerializeField]
        private RectTransform _content;

        public void Update()
        {
            _character.localScale = Vector3.one - _content.localScale / 3 / 3;
        }
    }
}
