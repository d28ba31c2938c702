/*
 * Manages the card book screen, which has a title, three sub-views (chart, list and detail) and a
 * row of top-side images. Show and Hide switch the title and all three sub-views on or off
 * together. Each ShowXLayout method first calls HideAll to make all three sub-views inactive, then
 * activates just its own sub-view, sets the title and sets the width of every top-side image.
 * OnHelp and OnBack are UI entry points that only raise events through DoEvent.
 */
using UnityEngine;
using UnityEngine.UI;
using Ext.Unity3D;

namespace Quaretra
{
    public class CardBookView : SceneView
    {
        public enum EventType
        {
            Help,
        }

        // --------------------------------------------------
        [SerializeField] private Text title;
        /// <summary>
        /// The width of each of these images is set by every layout call; null slots in the array
        /// are skipped, so the array may have gaps.
        /// </summary>
        [SerializeField] private Image[] topSides;

        [SerializeField] private CardBookChartView chartView;
        [SerializeField] private CardBookListView listView;
        [SerializeField] private CardBookDetailView detailView;

        [SerializeField] private ExpandButton btnBack;

        // --------------------------------------------------
        public CardBookChartView ChartView
        {
            get { return chartView; }
        }

        public CardBookListView ListView
        {
            get { return listView; }
        }

        public CardBookDetailView DetailView
        {
            get { return detailView; }
        }

        // --------------------------------------------------
        public override void Hide()
        {
            // Hide acts on all three sub-views, whatever layout was active, along with the title.
            base.Hide();
            
            title.gameObject.SetActive(false);
            
            chartView.Hide();
            listView.Hide();
            detailView.Hide();
        }

        public override void Show()
        {
            base.Show();

            title.gameObject.SetActive(true);

            chartView.Show();
            listView.Show();
            detailView.Show();
        }

        public void ShowChartLayout(string titleText)
        {
            // Resets all three sub-views before one is activated. Without it, switching from the
            // list layout to the chart layout would leave the list view active.
            HideAll();

            chartView.Active();
            title.text = titleText;

            for (int i = 0; i < topSides.Length; ++i)
            {
                Image image = topSides[i];
                if (image == null)
                    continue;

                // The chart layout uses a width of 380, while the list and detail layouts both use
                // 450.
                image.rectTransform.SetSizeDeltaWidth(380);
            }
        }

        public void ShowListLayout(string titleText)
        {
            HideAll();

            listView.Active();
            title.text = titleText;

            for (int i = 0; i < topSides.Length; ++i)
            {
                Image image = topSides[i];
                if (image == null)
                    continue;

                image.rectTransform.SetSizeDeltaWidth(450);
            }
        }

        public void ShowDetailLayout(string titleText)
        {
            HideAll();

            detailView.Active();
            title.text = titleText;

            for (int i = 0; i < topSides.Length; ++i)
            {
                Image image = topSides[i];
                if (image == null)
                    continue;

                image.rectTransform.SetSizeDeltaWidth(450);
            }
        }
        // --------------------------------------------------
        public void OnHelp()
        {
            this.DoEvent(EventType.Help, null);
        }

        public void OnBack()
        {
            // Back raises the shared SystemEvent.Back, not this view's own EventType, so whatever
            // listens for system back events handles it.
            this.DoEvent(SystemEvent.Back, null);
        }

        // --------------------------------------------------
        private void HideAll()
        {
            // Called at the start of each layout method, so after a layout call only that layout's
            // sub-view has had Active called on it.
            chartView.Inactive();
            listView.Inactive();
            detailView.Inactive();
        }
    }
}
