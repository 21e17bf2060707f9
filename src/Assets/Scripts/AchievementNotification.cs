/*
 * Drives a badge that shows how many achievements are unclaimed, reached through a static instance
 * that Start sets and hides. updateUI shows the count, or shrinks and hides the badge when the
 * count is zero. zoomIn calls updateUI and pops the badge in from near-zero scale only when it
 * stays visible. setInvisible hides the badge at once.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using QuaroNor.UI;

namespace QuaroNor.UI
{
    public class AchievementNotification : MonoBehaviour {
        private static AchievementNotification instance;
        void Start()
        {
            instance = this;
            gameObject.SetActive(false);
        }

        public static bool updateUI()
        {
            // Returns false before any badge has registered, so zoomIn then skips its animation.
            if (instance != null && instance.gameObject != null)
            {
                int amount = AchievementHelper.countUnclaimedAchievements();
                if (amount == 0)
                {
                    // Reset to full size first, so the shrink always starts from scale one.
                    instance.transform.localScale = Vector3.one;
                    instance.transform.DOScale(0.01f, 0.3f).SetEase(Ease.InBack).OnComplete(delegate ()
                    {
                        instance.gameObject.SetActive(false);
                    });
                    return false;
                }
                instance.gameObject.SetActive(true);
                instance.GetComponentInChildren<Text>().text = amount + "";
                return true;
            }
            return false;
        }

        public static void zoomIn()
        {
            if (updateUI())
            {
                instance.gameObject.SetActive(true);
                instance.transform.localScale = Vector3.one * 0.01f;
                instance.transform.DOScale(1f, 0.3f).SetEase(Ease.OutBack);
            }
        }

        public static void setInvisible()
        {
            if (instance != null && instance.gameObject != null)
            {
                instance.gameObject.SetActive(false);
            }
        }
    }
}
