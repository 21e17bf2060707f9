using DG.Tweening;
using UnityEngine;

namespace QuaroNor.UI
{
    /// <summary>
    /// On every platform: it grows into the place GameManager gave it, and once the ball
    /// that landed on it (or left it) is past it, it goes back to GameManager's pool (inactive), dropping its items.
    /// </summary>
    public class AnimationCube : MonoBehaviour
    {
        /// <summary>Seconds to appear; platforms are built far enough ahead for the ball.</summary>
        const float APPEAR_TIME = 0.3f;
        /// <summary>How far behind the ball a passed platform is put away.</summary>
        const float PASSED_DISTANCE = 3f;

        Transform ball;

        public void DoPosition()
        {
            transform.localScale = Vector3.zero;
            transform.DOScale(1f, APPEAR_TIME);
        }

        public void onJumpIn(Transform ball)
        {
            this.ball = ball;
        }

        public void onJumpOut(Transform ball)
        {
            this.ball = ball;
        }

        void Update()
        {
            if (ball != null && ball.position.z > transform.position.z + transform.GetChild(0).localScale.z / 2 + PASSED_DISTANCE)
            {
                gameObject.SetActive(false);
            }
        }

        void OnDisable()
        {
            foreach (Item item in GetComponentsInChildren<Item>(true))
            {
                Destroy(item.gameObject);
            }
        }
    }
}
