/*
 * Presents the lobby's menu buttons and turns each click into an EventType event through DoEvent,
 * with one handler per button. Initialize labels six of the buttons, and SetAdvancement controls
 * the extra advancement button. SetMark toggles a notification icon on a button chosen by event
 * type, and the ready effect follows the layout show and hide callbacks.
 */
using Ext.Unity3D.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Quaretra
{
    public class LobbyView : SceneView
    {
        /// <summary>
        /// Each value names both a button and the event its click raises; SetMark also uses it to
        /// choose the button whose icon changes.
        /// </summary>
        public enum EventType
        {
            Advancement,
            MyRoom,
            Store,
            Inventory,
            Schedule,
            PostBox,
            League,
            Ready
        }

        [SerializeField]
        LobbyNewsView newsView;
        public LobbyNewsView NewsView { get { return newsView; } }

        [SerializeField]
        SpritesComponent advancementSprites; // 3.0

        [SerializeField]
        ExpandButton btnAdvancement; // 3.0

        [SerializeField]
        ExpandButton btnMyRoom;

        [SerializeField]
        ExpandButton btnStore;

        [SerializeField]
        ExpandButton btnInventory;

        [SerializeField]
        ExpandButton btnSchedule;

        [SerializeField]
        ExpandButton btnPostBox;

        [SerializeField]
        ExpandButton btnLeague;

        [SerializeField]
        ExpandButton btnReady;

        [SerializeField]
        RectTransform readyEffect;

        public override void OnShowLayout()
        {
            // The ready effect is on only while the layout is shown, matching OnHideLayout.
            readyEffect.gameObject.SetActive(true);
        }

        public override void OnHideLayout()
        {
            readyEffect.gameObject.SetActive(false);
        }

        /// <summary>
        /// The advancement and ready buttons are not labelled here.
        /// </summary>
        public void Initialize(string myRoom, string store, string inventory, string schedule, string postBox, string league)
        {            
            btnMyRoom.Text = myRoom;
            btnStore.Text = store;
            btnInventory.Text = inventory;
            btnSchedule.Text = schedule;
            btnPostBox.Text = postBox;
            btnLeague.Text = league;
        }

        /// <summary>
        /// Toggles the advancement button's visibility and swaps its sprite for the given language;
        /// the sprite is set even when the button is hidden.
        /// </summary>
        public void SetAdvancement(bool isActive, Language language) // 3.0
        {
            btnAdvancement.gameObject.SetActive(isActive);
            btnAdvancement.BasicsSprite = advancementSprites.GetSprite(language);
        }

        public void SetMark(EventType type, bool isVisible)
        {
            // Only the six labelled buttons have a case. Advancement and Ready match no case, and
            // nothing changes.
            switch (type)
            {
            case EventType.MyRoom:
                btnMyRoom.IconVisible = isVisible;
                break;
            case EventType.Store:
                btnStore.IconVisible = isVisible;
                break;
            case EventType.Inventory:
                btnInventory.IconVisible = isVisible;
                break;
            case EventType.Schedule:
                btnSchedule.IconVisible = isVisible;
                break;
            case EventType.PostBox:
                btnPostBox.IconVisible = isVisible;
                break;
            case EventType.League:
                btnLeague.IconVisible = isVisible;
                break;
            }
        }

        public void OnAdvancement() // 3.0
        {
            // These handlers pass only the event type to DoEvent, with no sender object.
            this.DoEvent<EventType>(EventType.Advancement);
        }

        public void OnMyRoom()
        {
            this.DoEvent<EventType>(EventType.MyRoom);
        }

        public void OnStore()
        {
            this.DoEvent<EventType>(EventType.Store);
        }

        public void OnInventory()
        {
            this.DoEvent<EventType>(EventType.Inventory);
        }

        public void OnSchedule()
        {
            this.DoEvent<EventType>(EventType.Schedule);
        }

        public void OnPostBox()
        {
            this.DoEvent<EventType>(EventType.PostBox);
        }

        public void OnLeague()
        {
            this.DoEvent<EventType>(EventType.League);
        }

        public void OnReady()
        {
            this.DoEvent<EventType>(EventType.Ready);
        }
    }
}
