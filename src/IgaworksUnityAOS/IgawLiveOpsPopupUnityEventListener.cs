/*
 * Interface with two handlers, one for popup clicks, one for cancel-button clicks.
 */
using UnityEngine;

namespace IgaworksUnityAOS
{
    internal interface IgawLiveOpsPopupUnityEventListener
    {
        void onPopupClick();

        void onCancelPopupBtnClick();
    }
}
