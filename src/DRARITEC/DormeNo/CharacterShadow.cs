using UnityEngine;

namespace DRARITEC.DormeNo
{
    /// <summary>
    /// Shadow receiver of one character in a location: it stays under the character's shadow
    /// projector.
    /// </summary>
    public class CharacterShadow : MonoBehaviour
    {
        public CharacterType CharacterType;

        private Projector _projector;

        public void SetProjectorToReciver(Projector projector)
        {
            _projector = projector;
        }

        private void LateUpdate()
        {
            if (_projector == null)
            {
                return;
            }
            var position = _projector.transform.position;
            transform.position = new Vector3(position.x, transform.position.y, position.z);
        }
    }
}
