/*
 * Shows a profile offered for sale. OnBuild sends the image path to the ProfileItemView and copies
 * the artist name, version, description and price strings from Param into their Text fields.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Quaretra
{
    public class ProfileBuyPopup : MessagePopup
    {
        #region SubClass
        public class Param : MessagePopup.Param
        {
            public Ext.Unity3D.Cdn.WWWFile.DownloadPath profilePath;
            public string artistName;
            public string version;
            public string description;
            public string price;

            /// <summary>
            /// Nulls every reference field so the Param no longer holds the path or the strings.
            /// </summary>
            public void Dispose()
            {
                profilePath = null;
                artistName = null;
                version = null;
                description = null;
                price = null;
            }
        }
        #endregion

        #region Fields
        [SerializeField]
        private ProfileItemView profileItem;

        [SerializeField]
        private Text artistName;

        [SerializeField]
        private Text version;

        [SerializeField]
        private Text description;

        [SerializeField]
        private Text price;
        #endregion

        protected override void OnBuild()
        {
            base.OnBuild();

            Param param = paramBuffer as Param;

            // Only imagePath is set, so the border and other display options keep their Param
            // defaults.
            ProfileItemView.Param itemParam = new ProfileItemView.Param();
            itemParam.imagePath = param.profilePath;
            profileItem.UpdateProfile(itemParam);

            this.artistName.text = param.artistName;
            this.version.text = param.version;
            this.description.text = param.description;
            this.price.text = param.price;
        }
    }
}
