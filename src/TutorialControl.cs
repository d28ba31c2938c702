/*
 * Tracks the tutorial position stored on the signed-in user record, switches into the tutorial's
 * auto-sync play and reports finished steps to the server. Step reads and writes through
 * UserControl.TutorialStep, so with no user open it reads as None and writes are dropped;
 * IsCompleted holds from Complete onward. CheckTutorialState throws when no scene instance exists,
 * and otherwise reports whether StartAutoSync is still ahead. GoAutoSync fades to black over one
 * second, then sets the tutorial flag and AutoSync play mode and opens IngameLoading.
 */
namespace Quaretra {
    using Ext.Debugging;
    using Ext.Unity3D;
    using UnityEngine;
    using Quaretra.Network.Model.Entity;
    using Quaretra.Network.Command;
    using Quaretra.Network.Storage;
    using static Quaretra.Network.Client;

    public class TutorialControl {
        public static bool isTutorialFisrtLobby = false;

        public static TutorialStep Step {
            get { return UserControl.TutorialStep; }
            set { UserControl.TutorialStep = value; }
        }
        public static bool IsCompleted {
            get { return Step >= TutorialStep.Complete; }
        }

        public static bool CheckTutorialState() {
            var scene = SceneControl.SceneInstance;
            if ( scene == null ) {
                throw new System.Exception("PlayTutorialAutoSync:BAD_LOGIC");
            }
            if ( Step < TutorialStep.StartAutoSync ) {
                return true;
            }
            return false;
        }

        public static void GoAutoSync() {
            Fade.Out(Color.black, 1.0f, () => {
                IngameView.IsTutorialPlay = true;
                GameControl.PlayMode = GameControl.PLAYMODE_TYPE.AutoSync;
                SceneControl.OpenScene(
                    SceneControl.SCENE_TYPE.IngameLoading,
                    null,
                    null,
                    false
                );
            }, 0f );
        }

        public static void TutorialStepComplete(TutorialStep step, System.Action<int> callback) {
            // The step is sent as a short. On failure the callback gets the handle's code and the
            // card book is not touched. On success it gets Regist's code, and ProvideControl is
            // cleared and refilled from the list only when that code is 1000.
            GameCommand.tutorialStepComplete(( handle, list ) => {
                if ( handle.isSucceed ) {
                    CardBookControl.Regist(list, responseCode => {
                        if ( responseCode == 1000 ) {
                            ProvideControl.Clear();
                            ProvideControl.AddRewards(list, "all");
                        }
                        if ( callback != null ) {
                            callback(responseCode);
                        }
                    });
                } else {
                    if( callback != null ) {
                        callback(handle.code);
                    }
                }            
            }, (short)step );
        }
    }
}
