/*
 * Confirms a profile purchase by showing the profile image, built from Param.profilePath into a
 * ProfileItemView.Param with the border turned off.
 */
using UnityEngine;

namespace Quaretra
{
    public class ProfileBuyConfirmPopup : MessagePopup
    {
        #region SubClass
        public class Param : MessagePopup.Param
        {
            public Ext.Unity3D.Cdn.WWWFile.DownloadPath profilePath;

            public void Dispose()
            {
                profilePath = null;
            }
        }
        #endregion

        #region Fields
        [SerializeField]
        private ProfileItemView profileItem;
        #endregion

        protected override void OnBuild()
        {
            base.OnBuild();

            Param param = paramBuffer as Param;

            ProfileItemView.Param itemParam = new ProfileItemView.Param();
            itemParam.imagePath = param.profilePath;
            // The border is off here, whereas ProfileBuyPopup leaves the border setting at its
            // default.
            itemParam.isSetBorder = false;
            profileItem.UpdateProfile(itemParam);
        }
    }
}
