/*
 * Shows a new-record result: OnBuild loads the album art from the CDN path, fills in the title and
 * score, and plays the reward sound.
 */
using Ext.Unity3D.Cdn;
using UnityEngine;
using UnityEngine.UI;

namespace Quaretra
{
    public class NewRecordPopup : Popup
    {
        #region SubClass
        public class Param : Popup.Param
        {
            public WWWFile.DownloadPath albumPath;
            public string albumTitle;
            public string score;
            public bool isWorldRecord;
        }
        #endregion

        #region Fields
        [SerializeField]
        private RawImage album;

        [SerializeField]
        private Text albumTitle;

        [SerializeField]
        private Text score;

        [SerializeField]
        private GameObject world;

        [SerializeField]
        private GameObject myBorder;

        [SerializeField]
        private GameObject worldBorder;
        #endregion

        protected override void OnBuild()
        {
            base.OnBuild();

            Param param = paramBuffer as Param;

            WWWManaged.SetCdnTexture(album, param.albumPath);

            albumTitle.text = param.albumTitle;
            score.text = param.score;
            // isWorldRecord drives three objects. For a world record the world marker and world
            // border show; otherwise only the personal border shows, so exactly one border is
            // active.
            world.SetActive(param.isWorldRecord);

            myBorder.SetActive(!param.isWorldRecord);
            worldBorder.SetActive(param.isWorldRecord);

            PlaySound(SoundType.Reward);
        }
    }
}
