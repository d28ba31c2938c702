using UnityEngine;
using UnityEngine.UI;
using Ext.Unity3D;

namespace Quaretra {
    /// <summary>
    /// Splash screen that plays two logo animations one after another.
    /// </summary>
    public class SplashView : SceneView {
        [SerializeField]
        Image background;
        public Image Background {
            get { return background; }
        }

        [SerializeField]
        Animation fenmevan;
        [SerializeField]
        Animation partner;

        void Awake() {
            fenmevan.gameObject.SetActive(false);
            partner.gameObject.SetActive(false);
        }

        public bool Play {
            // True while either animation object is active, so the value stays true until partner
            // has finished.
            get { return fenmevan.gameObject.activeSelf || partner.gameObject.activeSelf; }

            // Both animations are stopped and hidden first; true then starts only fenmevan, and
            // false leaves both off.
            set {
                fenmevan.AnimationPlayAndShow(false, true);
                partner.AnimationPlayAndShow(false, true);

                if (value == true) {
                    fenmevan.AnimationPlayAndShow(true, true);
                }
            }
        }

        /// <summary>
        /// When fenmevan finishes, partner starts; when partner finishes, it is hidden, which ends
        /// the sequence.
        /// </summary>
        void Update() {
            if (fenmevan.gameObject.activeSelf == true) {
                if (fenmevan.isPlaying == false) {
                    fenmevan.AnimationPlayAndShow(false, true);
                    partner.AnimationPlayAndShow(true, true);
                }
            } else {
                if (partner.gameObject.activeSelf == true) {
                    if (partner.isPlaying == false) {
                        partner.AnimationPlayAndShow(false, true);
                    }
                }
            }
        }
    }
}
