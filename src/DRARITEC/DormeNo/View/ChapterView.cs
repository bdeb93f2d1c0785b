/*
 * Shows or hides a chapter of pages by fading a CanvasGroup, and for chapters with a page label
 * sets a 1/2 or 2/2 caption and moves a page indicator found among the parent's children in Awake.
 */
using System;
using System.Linq;
using UnityEngine;
using DG.Tweening;
using DRARITEC.UI;
using UnityEngine.UI;

namespace DRARITEC.DormeNo.View
{
    public class ChapterView : MonoBehaviour
    {
        [SerializeField] private PageView[] pages;

        CanvasGroup _canvasGroup;
        PageIndex _pageIndex;

        public PageView[] Pages => pages;

        [SerializeField]
        private Text pageNumber;

        private void Awake() {
            _pageIndex = transform.parent.GetComponentInChildren<PageIndex>();
        }

        public bool IsMyPage(PageView page) {
            PageView pageView = pages.Where(tempPagepage => tempPagepage.Equals(page)).FirstOrDefault();
            if (pageView == null)
                return false;
            return true;

        }
        public void UpdateTitleNumber(PageView page) {
            // Without a page label the chapter has no numbering, so the indicator is hidden if one
            // was found.
            if (pageNumber == null) {
                if(_pageIndex != null)
                _pageIndex.Show(false);
                return;
            }

            _pageIndex.Show(true);

            // Names are matched by substring: a name containing Page1 gives caption 1/2 and
            // indicator 0, Page2 gives 2/2 and 1, and any other name leaves both as they were.
            if (page.name.Contains("Page1")) {
                UpdateTitle("1/2",0);
            }

            if (page.name.Contains("Page2")) {
                UpdateTitle("2/2",1);
            }

        }

        void UpdateTitle(string title, int index) {
            _pageIndex.UpdateIndicator(index);
            pageNumber.text = title;
        }
        

        public void Show(bool show, bool isInstant = false) {
            // Fetched on every call and added if missing, so no CanvasGroup needs to exist
            // beforehand.
            _canvasGroup = GetComponent<CanvasGroup>();
            if (_canvasGroup == null) {
                _canvasGroup = gameObject.AddComponent<CanvasGroup>();
            }

            if (show) {
                // Only a fully shown chapter is skipped; a partly faded one restarts its fade from
                // alpha 0, not from its current value.
                if (_canvasGroup.alpha == 1) {
                    return;
                }

                if (isInstant) {
                    _canvasGroup.alpha = 1;
                }
                else {
                    DOVirtual.Float(0, 1, 0.5f, progress => {
                        _canvasGroup.alpha = progress;
                    });
                }
            }
            else {
                if (_canvasGroup.alpha == 0) {
                    return;
                }

                if (isInstant) {
                    _canvasGroup.alpha = 0;
                }
                else {
                    DOVirtual.Float(1, 0, 0.5f, (progress => {
                        _canvasGroup.alpha = progress;
                    }));
                }
            }
        }
    }
}
