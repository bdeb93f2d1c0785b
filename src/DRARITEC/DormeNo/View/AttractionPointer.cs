/*
 * Each frame moves this object onto a character's position and aims it at a fixed point; it
 * survives scene loads and stays idle until SetAttractionPoint gives it a character.
 */
using UnityEngine;

namespace DRARITEC.DormeNo.View
{
    public class AttractionPointer : MonoBehaviour
    {
        private Vector3 _attractionPosition;
        private CharacterView _character;

        public void SetAttractionPoint(CharacterView character, Vector3 attractionPosition) {
            _character = character;
            _attractionPosition = attractionPosition;
        }

        private void Start() {
            DontDestroyOnLoad(gameObject);
        }

        private void Update() {
            if (_character == null) {
                return;
            }
            transform.position = _character.transform.position;
            transform.LookAt(_attractionPosition);
        }
    }
}
