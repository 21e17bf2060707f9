/*
 * Boots the app once. The object survives scene loads and is reachable through instance. Start
 * runs the startup steps in order: user, songs, stored products, background and analytics, then
 * the awaited sound samples. It waits for remote config, and only then sends the server requests
 * and loads the songbook scene.
 */
using System.Collections;
using QuaroNor.EasterEgg;
using QuaroNor.UI;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace QuaroNor
{
    public class GameSystem : MonoBehaviour
    {
        const string SONGBOOK_SCENE = "TwistTheBall-PlatformJumper/Scene/Songbook";

        internal static GameSystem instance;
        internal static string lastScene;
        internal static bool isAutoplay;

        /// <summary>
        /// volatile because RemoteConfig's thread writes the flag while the coroutine reads it each
        /// frame.
        /// </summary>
        volatile bool remoteConfigReady;

        void Awake()
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }

        IEnumerator Start()
        {
            Device.initialize();
            User.initializeMainUser();
            Songbook.lastStars = User.main.stars;
            SongData.buildSongList();
            IAPDiaMondManager.loadProductsFromLocal();
            GradientController.createGradientBackground();
            RubyAnalytics.init();
            // The progress and completion callbacks are empty; awaiting the coroutine makes
            // samples load before remote config starts.
            yield return StartCoroutine(FindObjectOfType<SoundManager>().loadSampleFile((percent) => { }, () => { }));

            // RemoteConfig answers on another thread: carry on in the loop once it has
            RemoteConfig.getInstance().init(() => remoteConfigReady = true);
            while (!remoteConfigReady)
                yield return null;

            EasterEggDirector.checkEventEnabled();
            ParseClient.getSongListFromServer();
            ParseClient.getIAPProducts();
            FindObjectOfType<LeanLocalizationLoader>().loadFromServer();
            ParseClient.tryToExecuteATTLs();
            SceneManager.LoadSceneAsync(SONGBOOK_SCENE);
        }
    }
}
