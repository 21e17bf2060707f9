/*
 * The login button plays the click sound and loads the login dialog scene additively, on top of
 * the current scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace QuaroNor.UI
{
    public class ItemLogin : MonoBehaviour
    {
        public void onClickButtonLogin()
        {
            SoundManager.playDefaultSoundOnClick();
            SceneManager.LoadSceneAsync("TwistTheBall-PlatformJumper/Scene/DialogLogin", LoadSceneMode.Additive);
        }
    }
}
