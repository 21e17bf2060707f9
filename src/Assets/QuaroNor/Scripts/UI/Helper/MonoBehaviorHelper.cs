/*
 * Gives subclasses lazy, cached access to the scene's manager objects. Each property searches with
 * FindObjectOfType only while its cache is null, so a found manager is looked up once.
 */
using UnityEngine;

namespace QuaroNor.UI
{
    // Base of the play's scripts: the loaded managers, or null where there is none
    public class MonoBehaviorHelper : MonoBehaviour
    {
        private GameManager _gameManager;
        private Player _player;
        private SoundManager _soundManager;
        private CanvasManager _canvasManager;
        private AdsManager _adsManager;

        protected GameManager gameManager { get { return find(ref _gameManager); } }
        protected Player player { get { return find(ref _player); } }
        protected SoundManager soundManager { get { return find(ref _soundManager); } }
        protected CanvasManager canvasManager { get { return find(ref _canvasManager); } }
        protected AdsManager adsManager { get { return find(ref _adsManager); } }

        private static T find<T>(ref T cached) where T : Object
        {
            // With T bound to UnityEngine.Object this uses Unity's null check, which is also true
            // for a destroyed object, so a manager destroyed with its scene is searched for again.
            if (cached == null)
            {
                cached = FindObjectOfType<T>();
            }
            return cached;
        }
    }
}
