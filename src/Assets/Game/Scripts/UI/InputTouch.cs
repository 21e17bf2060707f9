using System;
using UnityEngine;

namespace QuaroNor.UI
{
    /// <summary>
    /// The play scene's touches: a tap on the left or right half of the screen,
    /// raised from the start (or continue) of a game until it ends.
    /// </summary>
    public class InputTouch : MonoBehaviour
    {
        public static event Action OnTouchLeft;
        public static event Action OnTouchRight;

        bool touchEnabled;

        void OnEnable()
        {
            GameManager.OnGameEnded += onGameEnded;
        }

        void OnDisable()
        {
            GameManager.OnGameEnded -= onGameEnded;
        }

        public void OnGameStarted()
        {
            touchEnabled = true;
        }

        public void OnGameContinue()
        {
            touchEnabled = true;
        }

        void onGameEnded()
        {
            touchEnabled = false;
        }

        void Update()
        {
            if (touchEnabled && Input.GetMouseButtonDown(0))
            {
                Action touch = Input.mousePosition.x < Screen.width / 2f ? OnTouchLeft : OnTouchRight;
                if (touch != null)
                {
                    touch();
                }
            }
        }
    }
}
