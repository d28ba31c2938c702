/*
 * Shows the player's room: a large card with artist and theme names, a chat view, and buttons
 * whose clicks become EventType events. The back button is the exception and raises
 * SystemEvent.Back. Initialize sets the headline and all button labels, RefreshCard updates the
 * card and its texts, and SetMark shows or hides the badge images for the card book and
 * achievement buttons. Layout show and hide switch the effect objects and the card's own effect
 * together.
 */
using Ext.Unity3D.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Quaretra
{
    public class MyRoomView : SceneView
    {
        /// <summary>
        /// Favorite has a button and a handler but no badge; SetMark handles only CardBook and
        /// Achievement.
        /// </summary>
        public enum EventType
        {
            CardBook,
            Achievement,
            Statistics,
            Attendance,
            Favorite // 3.0.3
        }

        [SerializeField]
        HeadlineView headlineView; // 상단 뷰

        [SerializeField]
        CardLargeView card;

        [SerializeField]
        Text artistName;

        [SerializeField]
        Text themeName;

        [SerializeField]
        MyRoomChatView chatView;
        public MyRoomChatView ChatView { get { return chatView; } }

        [SerializeField]
        ExpandButton btnBack;

        [SerializeField]
        ExpandButton btnCardBook;

        [SerializeField]
        Image markCardBook;

        [SerializeField]
        ExpandButton btnAchievement;

        [SerializeField]
        Image markAchievement;

        [SerializeField]
        ExpandButton btnStatistics;

        [SerializeField]
        ExpandButton btnAttendance;

        [SerializeField]
        ExpandButton btnFavorite;

        [SerializeField]
        RectTransform[] effects;

        public override void OnShowLayout()
        {
            // Null slots in the effects array are skipped, so empty Inspector entries do no harm.
            // The card effect is switched after the loop.
            for (int i = 0; i < this.effects.Length; i++)
            {
                RectTransform effect = this.effects[i];
                if (effect == null)
                    continue;
                effect.gameObject.SetActive(true);
            }
            this.card.ShowEffect();
        }

        public override void OnHideLayout()
        {
            for (int i = 0; i < this.effects.Length; i++)
            {
                RectTransform effect = this.effects[i];
                if (effect == null)
                    continue;
                effect.gameObject.SetActive(false);
            }
            this.card.HideEffect();
        }

        public void Initialize(string header, string back, string cardBook, string achievement, string statistics, string attendance, string favorite)
        {
            // Passes 1 as the second headline argument where the other scene views pass 0, and
            // calls SetSubTitle with no arguments.
            headlineView.SetHeadline(header, 1);
            headlineView.SetSubTitle();

            btnBack.Text = back;
            btnCardBook.Text = cardBook;
            btnAchievement.Text = achievement;
            btnStatistics.Text = statistics;
            btnAttendance.Text = attendance;
            btnFavorite.Text = favorite;
        }

        /// <summary>
        /// The artistName and themeName parameters shadow the Text fields, so the fields are
        /// reached through this.
        /// </summary>
        public void RefreshCard(CardLargeView.Param cardParam, string artistName, string themeName)
        {
            card.Refresh(cardParam);
            this.artistName.text = artistName;
            this.themeName.text = themeName;
        }

        public void SetMark(EventType type, bool isVisible)
        {
            // Badges here are separate Image objects that are activated directly, not the button
            // icon used in the lobby. Any other type leaves everything as it was.
            switch (type)
            {
            case EventType.CardBook:
                markCardBook.gameObject.SetActive(isVisible);
                break;
            case EventType.Achievement:
                markAchievement.gameObject.SetActive(isVisible);
                break;
            }
        }

        public void OnBack()
        {
            this.DoEvent<SystemEvent>(SystemEvent.Back);
        }

        public void OnCardBook()
        {
            this.DoEvent<EventType>(EventType.CardBook);
        }

        public void OnAchievement()
        {
            this.DoEvent<EventType>(EventType.Achievement);
        }

        public void OnStatistics()
        {
            this.DoEvent<EventType>(EventType.Statistics);
        }

        public void OnAttendance()
        {
            this.DoEvent<EventType>(EventType.Attendance);
        }

        public void OnFavorite()
        {
            this.DoEvent<EventType>(EventType.Favorite);
        }
    }
}
