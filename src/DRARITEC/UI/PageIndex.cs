/*
 * Shows a row of page indicators built from this object's direct children at Awake. It can hide or
 * show all of them, and highlights one by index: white for the current page, gray for the rest.
 */
using System.Collections.Generic;
using System.Linq;
using DRARITEC.Generic.Monads;
using DRARITEC.DormeNo;
using UnityEngine;
using UnityEngine.UI;

namespace DRARITEC.UI
{
    public class PageIndex : SceneController
    {
        #region Fields

        private readonly List<Transform> _indicators = new List<Transform>();

        #endregion

        public override void Awake()
        {
            base.Awake();
            // Only direct children are collected, and only once. Children added later are not
            // tracked.
            for (int i = 0; i < transform.childCount; i++)
            {
                _indicators.Add(transform.GetChild(i));
            }
        }

        public void Show(bool show)
        {
            _indicators.ForEach(ind => ind.gameObject.SetActive(show));
        }

        public void UpdateIndicator(int indicator)
        {
            // Each indicator must carry an Image. The index must lie between 0 and the child count
            // minus 1; for example, with 4 children, UpdateIndicator(2) whitens the third one.
            var inds = (from ind in _indicators select ind.GetComponent<Image>()).ToArray();
            inds.ForEach(img => img.color = Color.gray);
            inds[indicator].color = Color.white;
        }
    }
}
