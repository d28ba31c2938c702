/*
 * Restart.Open sets a static flag and loads the "Restart" scene; repeated calls are ignored until
 * the restart finishes. The Restart component there survives scene loads, closes SystemControl and
 * destroys the Startup object. Over 30 frames it reloads scene 0, unloads unused assets and
 * collects garbage three times, then destroys itself. Finally it clears IsRestarting and
 * increments Generation.
 */
using UnityEngine;

namespace Quaretra
{
    public class Restart : MonoBehaviour
    {
        public static bool IsRestarting { get; private set; }
        public static int Generation { get; private set; }

        public static void Open()
        {
            // A restart already in progress ignores further requests until Complete clears the
            // flag.
            if(IsRestarting) {
                return;
            }

            IsRestarting = true;

            UnityEngine.SceneManagement.SceneManager.LoadScene("Restart");
        }

        private static void Complete()
        {
            IsRestarting = false;
            Generation++;
        }

        private int FrameCount = 0;

        private GameObject MainObj;

        private void Awake()
        {
            DontDestroyOnLoad(gameObject);

            if(Startup.Instance) {
                MainObj = Startup.Instance.gameObject;
            }
        }

        private void Start()
        {
            SystemControl.Close();

            if(MainObj) {
                Destroy(MainObj);
            }
        }

        private void Update()
        {
            FrameCount++;

            // Frames 10, 20 and 30 are spaced so each load, unload and collect pass gets frames
            // between them.
            if(FrameCount == 10) {
                UnityEngine.SceneManagement.SceneManager.LoadScene(0);
				Resources.UnloadUnusedAssets();
				System.GC.Collect();
            }
            else if(FrameCount == 20) {
                Resources.UnloadUnusedAssets();
				System.GC.Collect();
            }
            else if(FrameCount == 30) {

                Destroy(gameObject);

				Resources.UnloadUnusedAssets();
				System.GC.Collect();

                Complete();
            }
        }
    }
}
