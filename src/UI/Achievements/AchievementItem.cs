/*
 * One row of the achievements list: setData fills its text, icon and reward from an
 * AchievementItemData and picks one of four states from the local level. claimReward marks the
 * reward claimed, pays diamonds, reports to the server and starts the collect effect, and updateUI
 * rebuilds the row from the stored data.
 */
using UnityEngine;
using UnityEngine.UI;
using Lean.Localization;
using QuaroNor;
using DG.Tweening;

namespace QuaroNor.UI
{
    public class AchievementItem : MonoBehaviour
    {
        public Image achievementIcon;
        public Text title;
        public Text description;
        public GameObject buttonClaim;
        public GameObject claimedIcon;
        public Image progressFill;
        public Text buttonLabel;
        public Text textDiamondReward;
        public GameObject iconDiamondReward;
        public GameObject iconLock;

        /// <summary>
        /// Set by setData. claimReward and updateUI use it, so setData must be called first.
        /// </summary>
        private AchievementItemData data;

        public void setData(AchievementItemData data)
        {
            this.data = data;
            title.text = data.name;
            description.text = LeanLocalization.GetTranslationText("acde_" + data.id);
            achievementIcon.sprite = Resources.Load<Sprite>("Achievement/" + data.iconFilePath);
            textDiamondReward.text = data.diamondReward.ToString();

            // States: level 0 is locked; below maxLevel shows "level/max" progress; complete and
            // flagged shows claimed; complete and unflagged enables the claim button. For maxLevel
            // 20 and level 5 the label reads "5/20" and the fill is 0.25.
            int localLevel = data.achievement.getLocalLevel();
            if (localLevel == 0)
            {
                buttonClaim.SetActive(false);
                iconLock.SetActive(true);
            }
            else if (localLevel < data.maxLevel)
            {
                buttonLabel.text = localLevel + "/" + data.maxLevel;
                progressFill.fillAmount = ((float)localLevel) / data.maxLevel;
            }
            else if (PlayerPrefs.GetInt("achievement_" + data.id, 0) == 1)
            {
                buttonClaim.SetActive(false);
                iconDiamondReward.transform.parent.gameObject.SetActive(false);
                claimedIcon.SetActive(true);
                // The include-inactive overload is needed because buttonClaim was just
                // deactivated.
                buttonClaim.GetComponentInChildren<Text>(true).text = LeanLocalization.GetTranslationText("claimed");
                UppercaseHelper.updateAllObjects();
            }
            else
            {
                buttonClaim.GetComponentInChildren<Button>().interactable = true;
                progressFill.fillAmount = 1;
                buttonLabel.text = LeanLocalization.GetTranslationText("claim");
                UppercaseHelper.updateAllObjects();
            }
        }

        public void claimReward()
        {
            // This guard makes claiming a second time a no-op, so a repeated tap does not pay out
            // twice.
            if(PlayerPrefs.GetInt("achievement_" + data.id, 0) == 1 )
            {
                return;
            }

            FindObjectOfType<SoundManager>().playBtnDefaultSound();
            // The flag is set before the diamonds are paid, so countUnclaimedAchievements no
            // longer counts this item when the notification UI refreshes below.
            PlayerPrefs.SetInt("achievement_" + data.id, 1);
            Diamond.updateUserDiamond(data.diamondReward);

            // Reports the item at full level with the claimed flag set, which
            // updateAchievementsInLocal later reads back as s.
            ParseClient.updateUserAchievement(data.id, data.maxLevel,true);
            AchievementNotification.updateUI();

            FindObjectOfType<AchievementScene>().runEffectCollectingDiamond(this);
        }

        internal void updateUI()
        {
            // Rebuilds the row from the stored data. setData only switches objects on or off as
            // each state needs, so it relies on the state only moving forward.
            setData(this.data);
        }
    }
}
