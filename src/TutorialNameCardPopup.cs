/*
 * Shows a tutorial popup that displays a name card built from Param.nameCardParam. Both the system
 * back action and the name card's own back button call onClickedBackHandler.
 */
using UnityEngine;

namespace Quaretra
{
    public class TutorialNameCardPopup : MessagePopup
    {
        // --------------------------------------------------
        [SerializeField] private NameCardView namecard;

        // --------------------------------------------------
        public class Param : MessagePopup.Param
        {
            public NameCardView.Param nameCardParam;

            public System.Action<TutorialNameCardPopup> onClickedSelectHandler;
            public System.Action<TutorialNameCardPopup> onClickedBackHandler;
        }
        // --------------------------------------------------
        protected override void OnBuild()
        {
            base.OnBuild();

            Param p = paramBuffer as Param;

            SetNamecard(p);
        }

        public override void OnBack()
        {
            Param p = paramBuffer as Param;
            // When no handler is set, back does nothing here, because this override does not call
            // the base OnBack.
            if (p.onClickedBackHandler != null)
                p.onClickedBackHandler(this);
        }

        // Called by Namecard
        public void OnClickBack(GameObject go)
        {
            Param p = paramBuffer as Param;
            if (p.onClickedBackHandler != null)
                p.onClickedBackHandler(this);
        }

        /// <summary>
        /// This is public so the card can be refreshed with new data after the build; only
        /// nameCardParam is read.
        /// </summary>
        public void SetNamecard(Param p)
        {
            namecard.Refresh(p.nameCardParam);
        }
    }
}
