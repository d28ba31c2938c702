/*
 * Shows a song unlock offer. OnBuild copies the use-button label, the ticket count and the next
 * song title from its Param into the UI. The two button handlers play the normal button sound and
 * raise a TouchEvent, UseTicket or Previous, for the caller to handle. Backing out marks the
 * result as a user action.
 */
using UnityEngine;
using UnityEngine.UI;
using Mina.Wrapper;
using Ext.Unity3D.Cdn;
using Ext.Unity3D.UI;
using Ext.String;

namespace Quaretra
{
    // 곡 잠금 해제 팝업....
    public class MusicUnlockPopup : MessagePopup
    {
        public enum TouchEvent
        {
            UseTicket,
            Previous
        }

        #region default

        public class Param : MessagePopup.Param
        {
            public string useTitle;
            public string ticketCount;
            public string nextMusicTitle;
        }
        #endregion

        [SerializeField]
        private ExpandButton btnUse;

        [SerializeField]
        private Text ticketCount;

        [SerializeField]
        private ExpandButton btnNextMusic;

        [SerializeField]
        private FlowTitle nextMusicTitle;
        
        #region popup
        protected override void OnBuild()
        {
            base.OnBuild();

            Param param = paramBuffer as Param;

            btnUse.Text = param.useTitle;
            ticketCount.text = param.ticketCount;
            nextMusicTitle.SetText(param.nextMusicTitle);
        }

        public override void OnBack()
        {
            // Set before base.OnBack so the flag is already in the result while the base back
            // handling runs.
            retBuffer.isUserAction = true;

            base.OnBack();
        }
        #endregion popup


        public void OnClickedUseTicket()
        {
            SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);

            DoEvent<TouchEvent>(TouchEvent.UseTicket);
        }

        public void OnClickedPreviousMusic()
        {
            SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);

            DoEvent<TouchEvent>(TouchEvent.Previous);
        }
        
    }
}
