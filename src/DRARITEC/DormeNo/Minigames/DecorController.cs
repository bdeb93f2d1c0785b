/*
 * Holds the decor variants of one segment and shows one random variant at a time. CreateDecors
 * must run before AddDecor, which hides each variant as it is stored, and DisableDecor hides them
 * all.
 */
using UnityEngine;

namespace DRARITEC.DormeNo.Minigames
{
    public class DecorController : MonoBehaviour
    {
        private GameObject[] _decors;

        public void CreateDecors(int countDecors)
        {
            _decors = new GameObject[countDecors];
        }

        public void AddDecor(int i, GameObject decor)
        {
            decor.SetActive(false);
            _decors[i] = decor;
        }

        public void EnableDecor()
        {
            _decors[UnityEngine.Random.Range(0, _decors.Length)].SetActive(true);
        }

        public void DisableDecor()
        {
            for (int i = 0; i < _decors.Length; i++)
            {
                _decors[i].SetActive(false);
            }
        }
    }
}
