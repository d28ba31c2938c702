/*
 * Shows a profile that cannot be used, drawing its image with no border and with the gray stencil
 * on.
 */
using UnityEngine;

namespace Quaretra
{
    public class ProfileUnavailablePopup : MessagePopup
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
            itemParam.isSetBorder = false;
            // The gray stencil is what sets this apart from ProfileBuyConfirmPopup, which builds
            // the same Param without it.
            itemParam.isStencilGray = true;
            profileItem.UpdateProfile(itemParam);
        }
    }
}
