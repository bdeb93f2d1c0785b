// Stand-in for Carousel Pro (Sidema.CarouselPro): the carousel's items are its children; moving selects another item at once.
using System;
using UnityEngine;

namespace Sidema.CarouselPro
{
    public class Carousel : MonoBehaviour
    {
        private int _index;

        public GameObject selectedObject
        {
            get => transform.childCount == 0 ? null : transform.GetChild(_index).gameObject;
            set => _index = Math.Max(0, IndexOf(value));
        }

        public int IndexOf(GameObject go)
        {
            for (var i = 0; i < transform.childCount; i++)
            {
                if (transform.GetChild(i).gameObject == go)
                {
                    return i;
                }
            }
            return -1;
        }

        public void Next() => _index = (_index + 1) % Math.Max(1, transform.childCount);

        public void Previous() => _index = (_index + transform.childCount - 1) % Math.Max(1, transform.childCount);

        public void SetSelection(int index, Action onComplete)
        {
            _index = Math.Max(0, index);
            onComplete?.Invoke();
        }
    }
}
