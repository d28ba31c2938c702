/*
 * Shows a tutorial popup that offers to skip the tutorial. It shows an artist image loaded from
 * the CDN and puts the skip text on a button. It sets the text background's height to the first
 * message's preferred height plus 50, so at least one message must exist. OnClickSkip plays a
 * button sound and closes the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using Ext.Unity3D.UI;

namespace Quaretra
{
    public class TutorialSkipPopup : MessagePopup
    {
        // --------------------------------------------------
        [SerializeField] private ExpandButton skipButton;
        [SerializeField] private RawImage artist;
        [SerializeField] private Image textBackground;

        // --------------------------------------------------
        public class Param : MessagePopup.Param
        {
            public string skipText;
            public Ext.Unity3D.Cdn.WWWFile.DownloadPath artistPath;

            public System.Action<TutorialSkipPopup> onClickedSkipHandler;
        }
        // --------------------------------------------------
        protected override void OnBuild()
        {
            base.OnBuild();

            Param p = paramBuffer as Param;

            // The texture is loaded from the CDN path through WWWManaged.SetCdnTexture.
            Ext.Unity3D.Cdn.WWWManaged.SetCdnTexture(artist, p.artistPath);
            skipButton.Text = p.skipText;
            
            // 배경 크기 조정
            textBackground.rectTransform.SetHeight(messages[0].preferredHeight + 50f);
        }

        public void OnClickSkip()
        {
            Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);
            // Closes the popup directly after the sound; nothing else runs here.
            Close();
        }
    }
}
