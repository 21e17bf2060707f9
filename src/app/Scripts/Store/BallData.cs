/*
 * Describes one ball and its diamond price, with the icon name set equal to the prefab name.
 * isActive reads the saved unlock flag on every access and treats the default ball id as unlocked
 * whatever is saved.
 */
using UnityEngine;

namespace QuaroNor
{
    public class BallData
    {
        public int id;
        public string ballName;
        public string prefabName;
        public string iconName;
        public int diamondSpent;

        public BallData(int id, string ballName, string prefabName, int diamondSpent)
        {
            this.id = id;
            this.ballName = ballName;
            this.prefabName = prefabName;
            this.iconName = prefabName;
            this.diamondSpent = diamondSpent;
        }

        public bool isActive
        {
            get { return id == BallHelper.DEFAULT_BALL_ID || PlayerPrefs.GetInt(BallHelper.PREFS_KEY_BALL_ACTIVE + id, 0) == 1; }
        }
    }
}
