/*
 * Runs a nine-page tutorial that fills the screenshot, header and description from the data
 * container for the current page, and updates the page dots and the left and right arrows to
 * match. The screen hands itself to the swipe detector as its IScrollable target, and navigation
 * comes in through the previous and next methods. Each time the screen is enabled it goes back to
 * the first page. Moving past either end does nothing instead of wrapping.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Assets.Scripts.UI
{
    public class TutorialScreen : MonoBehaviour, IScrollable
    {
        /// <summary>
        /// Must not exceed the number of entries in tutorialData or in dots, because
        /// OnPageIndexChanged indexes both from 0 to PageCount - 1.
        /// </summary>
        private const int PageCount = 9;

        [SerializeField]
        private TutorialDataContainer tutorialDataContainer;

        [SerializeField]
        private SkinSwipeDetector skinSwipeDetector;

        [Space(10)]
        [SerializeField]
        private Image centralScreenshot;

        [SerializeField]
        private TMP_Text tutorialHeader;

        [SerializeField]
        private TMP_Text tutorialDescription;

        [SerializeField]
        private Image[] dots;

        [SerializeField]
        private GameObject buttonRight;

        [SerializeField]
        private GameObject buttonLeft;

        private int pageIndex;

        private void Awake()
        {
            // Registers this screen as the swipe target once per instance, in Awake rather than on
            // every enable.
            skinSwipeDetector.Init(this);
        }

        private void OnEnable()
        {
            // Resets to page 0 and redraws, so reopening the screen never shows the page from the
            // last visit.
            pageIndex = 0;
            OnPageIndexChanged();
        }

        /// <summary>
        /// Left empty, so a click does not change the page.
        /// </summary>
        public void OnScrollClick()
        {
        }

        public void OnScrollPrevious()
        {
            if (pageIndex - 1 < 0)
            {
                return;
            }

            ChangePage(pageIndex - 1);
        }

        public void OnScrollNext()
        {
            // On the last page, 8 + 1 = 9 >= 9, so the request is ignored.
            if (pageIndex + 1 >= PageCount)
            {
                return;
            }

            ChangePage(pageIndex + 1);
        }

        private void ChangePage(int newPageIndex)
        {
            // Negative indexes wrap to the last page (8), indexes of PageCount or more wrap to 0,
            // and in-range indexes are used as given.
            if (newPageIndex < 0)
            {
                pageIndex = PageCount - 1;
                OnPageIndexChanged();
                return;
            }

            if (newPageIndex >= 0 && newPageIndex < PageCount)
            {
                pageIndex = newPageIndex;
                OnPageIndexChanged();
                return;
            }

            pageIndex = 0;
            OnPageIndexChanged();
        }

        private void OnPageIndexChanged()
        {
            TutorialData currentPageData = tutorialDataContainer.tutorialData[pageIndex];

            centralScreenshot.sprite = currentPageData.screenshot;
            tutorialHeader.text = currentPageData.tutorialHeader;
            tutorialDescription.text = currentPageData.tutorialDescription;

            // Lights only the dot for the current page; for example, page 3 enables dots[3] and
            // disables the rest.
            for (int i = 0; i < PageCount; i++)
            {
                dots[i].enabled = i == pageIndex;
            }

            // Hides the right arrow on the last page; otherwise SetActive(true) is called only
            // when the arrow is not already active in the hierarchy.
            if (pageIndex + 1 == PageCount)
            {
                buttonRight.SetActive(false);
            }
            else if (!buttonRight.activeInHierarchy)
            {
                buttonRight.SetActive(true);
            }

            // pageIndex - 1 == -1 holds only on the first page, where the left arrow is hidden.
            if (pageIndex - 1 == -1)
            {
                buttonLeft.SetActive(false);
            }
            else if (!buttonLeft.activeInHierarchy)
            {
                buttonLeft.SetActive(true);
            }
        }
    }
}
