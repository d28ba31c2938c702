/*
 * Listener contract receiving popup click events and cancel-button click events, with no
 * arguments.
 */
using UnityEngine;

namespace IgaworksUnityAOS.IgaworksUnityAOS.IgawLiveOpsPopupEventManager
{
    internal interface IgawLiveOpsPopupUnityEventListener
    {
        void onPopupClick();

        void onCancelPopupBtnClick();
    }
}
