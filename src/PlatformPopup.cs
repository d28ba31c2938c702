/*
 * Lets the user pick a login channel (Google, Facebook or guest) from toggle buttons and confirm
 * it. Each toggle handler stores SelectedChannel and calls Refresh. Refresh enables OK only once a
 * channel is chosen and shows the deselect overlay on every button except the chosen one. On OK,
 * OnClickOverride passes this popup and the selected channel to the handler given in Param.
 */
using System;
using Mina.Wrapper;
using UnityEngine;
using UnityEngine.UI;

namespace Quaretra
{
    public class PlatformPopup : MessagePopup
    {
        #region SubClass
        public class Param : MessagePopup.Param
        {
            public Action<PlatformPopup, PlatformChannel> onClickedSelectLoginHandler;
            /// <summary>
            /// Labels for PlatformButtons, matched by index; it needs at least as many entries as
            /// there are buttons.
            /// </summary>
            public string[] channelText;
        }

        public class Result : Popup.Result
        {
            public PlatformChannel channel;

            public override void Clear()
            {
                base.Clear();

                channel = PlatformChannel.NONE;
            }
        }
        #endregion

        #region Fields
        [SerializeField]
        private FlatformChannelItem[] PlatformButtons;

        private PlatformChannel SelectedChannel = PlatformChannel.NONE;
        #endregion

        protected override void OnBuild()
        {
            base.OnBuild();

            Param param = paramBuffer as Param;

            SetPlatformButton(param);

            SelectedChannel = PlatformChannel.NONE;
            // The second message is shown only while guest is selected; it starts hidden because
            // the selection was just reset to NONE.
            messages[1].gameObject.SetActive(false);
            Refresh(SelectedChannel);
        }

        public override void OnBack()
        {
            base.OnBack();

            SoundFx.Play(AssetPathControl.SOUND_BUTTON_CANCEL);
        }

        protected override bool OnClickOverride(GameObject go)
        {
            // With isOk set, the handler receives the current SelectedChannel and false is
            // returned even when no handler was supplied; any other click returns true.
            if (retBuffer.isOk)
            {
                Param param = (Param)paramBuffer;

                if (param.onClickedSelectLoginHandler != null)
                {
                    param.onClickedSelectLoginHandler(this, SelectedChannel);
                }
                return false;
            }

            return true;
        }

        protected override Popup.Result AllocResultType()
        {
            return new Result();
        }


        private void Refresh(PlatformChannel channel)
        {
            // Works from the SelectedChannel field. With NONE, OK is disabled and no overlay
            // shows. Otherwise every overlay is shown, SetSelect hides the chosen one, and OK is
            // enabled.
            if (SelectedChannel == PlatformChannel.NONE)
            {
                BtnOkEnable = false;
                DeselectFun(false);
            }
            else
            {
                DeselectFun(true);
                SetSelect(SelectedChannel);
                BtnOkEnable = true;
            }
        }
        private void SetPlatformButton(Param p)
        {
            for (int i = 0; i < PlatformButtons.Length; i++)
            {
                if (PlatformButtons[i] != null)
                {
                    PlatformButtons[i].InitText(p.channelText[i]);
                }
            }
        }

        private void DeselectFun(bool isShow)
        {
            for (int i = 0; i < PlatformButtons.Length; i++)
            {
                if (PlatformButtons[i] != null)
                {
                    PlatformButtons[i].ShowDeselect(isShow);
                }
            }
        }

        private void SetSelect(PlatformChannel channel)
        {
            DeselectFun(true);
            // NONE, or any channel without a case, leaves every overlay shown.
            switch (channel)
            {
                case PlatformChannel.GOOGLE:
                    PlatformButtons[0].ShowDeselect(false);
                    break;
                case PlatformChannel.FACEBOOK:
                    PlatformButtons[1].ShowDeselect(false);
                    break;
                case PlatformChannel.GUEST:
                    PlatformButtons[2].ShowDeselect(false);
                    break;
            }
        }

        public void OnClickedGuest(Toggle go)
        {
            // Calls for a toggle turning off are ignored, so only a newly checked option changes
            // the selection.
            if (go.isOn)
            {
                SoundFx.Play(AssetPathControl.SOUND_BUTTON_SMALL);
                SelectedChannel = PlatformChannel.GUEST;
                // Only guest shows the second message; the Google and Facebook handlers hide it.
                messages[1].gameObject.SetActive(true);
                Refresh(SelectedChannel);
            }
        }

        public void OnClickedGoogle(Toggle go)
        {
            if (go.isOn)
            {
                SoundFx.Play(AssetPathControl.SOUND_BUTTON_SMALL);
                SelectedChannel = PlatformChannel.GOOGLE;
                messages[1].gameObject.SetActive(false);
                Refresh(SelectedChannel);
            }
        }

        public void OnClickedFacebook(Toggle go)
        {
            if (go.isOn)
            {
                SoundFx.Play(AssetPathControl.SOUND_BUTTON_SMALL);
                SelectedChannel = PlatformChannel.FACEBOOK;
                messages[1].gameObject.SetActive(false);
                Refresh(SelectedChannel);
            }
        }
    }
}
