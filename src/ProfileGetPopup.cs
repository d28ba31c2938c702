/*
 * Announces a newly obtained profile: OnBuild hands the prepared ProfileItemView.Param straight to
 * the view and shows the name text.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Quaretra
{
    public class ProfileGetPopup : Popup
    {
        #region SubClass
        public class Param : Popup.Param
        {
            public ProfileItemView.Param profileParam;
            public string name;
        }
        #endregion

        [SerializeField]
        private ProfileItemView profile;

        [SerializeField]
        private Text name;

        protected override void OnBuild()
        {
            base.OnBuild();

            Param param = paramBuffer as Param;

            // Unlike the buy popups, which build the item Param themselves, this one takes the
            // full item Param from the caller.
            profile.UpdateProfile(param.profileParam);

            name.text = param.name;
        }
    }
}
