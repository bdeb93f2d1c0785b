/*
 * A collectible that hides its collider and graphics when the player hits it and shows them again
 * each time its object is enabled. SetHeight adds to the local y position, so repeated calls
 * accumulate.
 */
using UnityDI.SceneObjectBinding;
using UnityEngine;

namespace DRARITEC.DormeNo.Minigames.Runner
{
    public class Coin : SceneObject
    {
        [SerializeField]
        private Collider   _colider  = null;
        [SerializeField]
        private GameObject _graphics = null;

        public void OnPlayerCollision()
        {
            Activate(false);
        }

        private void Activate(bool activate)
        {
            _colider.enabled = activate;
            _graphics.gameObject.SetActive(activate);
        }
        public void SetHeight(float height)
        {
            transform.localPosition += new Vector3(0, height, 0);
        }

        private void OnEnable()
        {
            Activate(true);
        }
    }
}
