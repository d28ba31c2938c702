/*
 * Connects Unity's scene management to the SDK's UnityDependency hooks once per app domain. The
 * first Awake installs the Android binding, subscribes to SceneManager's active-change, load and
 * unload events, and assigns delegates for scene queries and JSON conversion. Every Scene is
 * handed on as a SceneCompat built by Wrap.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TapjoyUnity;
using TapjoyUnity.Internal.UnityCompat;

namespace TapjoyUnity.Internal
{
    /// \cond TAPJOY_INTERNAL
    /// <summary>
    /// This GameObject is used internally by the SDK. Do not use or modify this class.
    /// </summary>
    public sealed class TapjoyUnityInit : MonoBehaviour
    {
        /// <summary>
        /// Static, so it is shared by all instances; later copies of the component return early and
        /// never subscribe the handlers a second time.
        /// </summary>
        static bool initialized = false;
        
        void Awake()
        {
            if (initialized)
            {
                return;
            }
            initialized = true;

            Internal.ApiBindingAndroid.Install();
            SceneManager.activeSceneChanged += (oldScene, newScene) =>
            {
                UnityDependency.OnActiveSceneChanged(Wrap(oldScene), Wrap(newScene));
            };
            SceneManager.sceneLoaded += (scene, mode) =>
            {
                UnityDependency.OnSceneLoaded(Wrap(scene), (int)mode);
            };
            SceneManager.sceneUnloaded += (scene) =>
            {
                UnityDependency.OnSceneUnloaded(Wrap(scene));
            };
            UnityDependency.sceneCount = () => SceneManager.sceneCount;
            UnityDependency.GetActiveScene = () => Wrap(SceneManager.GetActiveScene());
            UnityDependency.GetSceneAt = (index) => Wrap(SceneManager.GetSceneAt(index));
            UnityDependency.ToJson = JsonUtility.ToJson;
        }

        static SceneCompat Wrap(Scene scene)
        {
            return new SceneCompat(scene, scene.IsValid(), scene.buildIndex, scene.name, scene.path);
        }
    }
    /// \endcond
}
