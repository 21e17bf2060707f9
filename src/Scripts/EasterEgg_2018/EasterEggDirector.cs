/*
 * Holds the fixed list of event eggs and each egg's collected state, stored as one PlayerPrefs int
 * per egg index. checkEventEnabled sets the static isEnabled flag. The static helpers are used by
 * the dialog and the item views. An instance in a scene spawns one ItemEasterEgg per egg under
 * itself.
 */
using System.Collections.Generic;
using UnityEngine;

namespace QuaroNor.EasterEgg {
    /// <summary>
    /// One egg's data; index is the PlayerPrefs key suffix, while symbol can repeat across eggs.
    /// </summary>
    public class EasterEgg {
        public string symbol;
        public string eggSpriteName;
        public string itemMaterialName;
        public int index;

        public EasterEgg(int index, string symbol, string eggSpriteName, string itemMaterialName) {
            this.symbol = symbol;
            this.eggSpriteName = eggSpriteName;
            this.itemMaterialName = itemMaterialName;
            this.index = index;
        }
    }

    public class EasterEggDirector : MonoBehaviour {
        public static bool isEnabled;

        /// <summary>
        /// Each index equals the egg's list position. E appears three times and G and S twice, so
        /// getAvailableEasterEggIndex can move to another egg with the same letter.
        /// </summary>
        public static List<EasterEgg> listEgg = new List<EasterEgg>() {
            new EasterEgg(0,"E","egg9","easter_e_gold") ,
            new EasterEgg(1,"A","egg8","easter_a"),
            new EasterEgg(2, "S","egg7","easter_s"),
            new EasterEgg(3,"T","egg6","easter_t"),
            new EasterEgg(4,"E","egg5","easter_e_orange"),
            new EasterEgg(5, "R","egg4","easter_r"),
            new EasterEgg(6, "E","egg3","easter_e_blue"),
            new EasterEgg(7, "G","egg2","easter_g_green"),
            new EasterEgg(8,"G","egg1","easter_g_purple"),
            new EasterEgg(9,"S","egg7","easter_s"),
        };
        public GameObject prefabItemEgg;

        public static void checkEventEnabled() {
            var alreadyHaveEggCollected = false;
            var allEggCollected = true;
            foreach (var eggData in listEgg) {
                if (isEggCollected(eggData.index)) {
                    alreadyHaveEggCollected = true;
                }
                else {
                    allEggCollected = false;
                }
            }

            // Progress keeps the event on: it stays enabled for a player with any collected egg
            // even when remote config reports it off.
            isEnabled = RemoteConfig.getInstance().checkEasterEggEventEnabled() || alreadyHaveEggCollected ||
                (allEggCollected && PlayerPrefs.GetInt("claimed_easter_egg_2018", 0) == 0);

            print("EasterEgg event enabled = " + isEnabled);
        }

        void Start() {
            addItemEggs();
        }

        void addItemEggs() {
            foreach (var eggData in listEgg) {
                var itemEgg = Instantiate(prefabItemEgg, transform);
                // Copies are activated explicitly, so the template itself may stay inactive.
                itemEgg.SetActive(true);
                itemEgg.GetComponent<ItemEasterEgg>().setData(eggData);
            }
            prefabItemEgg.transform.SetAsLastSibling();
        }

        public static bool isEggCollected(int eggIndex) {
            // A missing key reads as 0, meaning not collected.
            return PlayerPrefs.GetInt("prefs_collected_egg_" + eggIndex, 0) == 1;
        }

        public static void setEggCollected(int eggIndex) {
            PlayerPrefs.SetInt("prefs_collected_egg_" + eggIndex, 1);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Returns the egg's own index if it is uncollected. Otherwise it returns the first
        /// uncollected egg with the same symbol, in list order, and falls back to the egg's own
        /// index. Example: egg 4 (E) is collected and egg 0 is not, so the result is 0.
        /// </summary>
        internal static int getAvailableEasterEggIndex(EasterEgg eggData) {
            if (!isEggCollected(eggData.index)) {
                return eggData.index;
            }

            foreach (var egg in listEgg) {
                if (eggData.symbol.Equals(egg.symbol)) {
                    if (!isEggCollected(egg.index)) {
                        return egg.index;
                    }
                }
            }

            return eggData.index;
        }

        /// <summary>
        /// Chooses among the uncollected eggs; once all are collected, it chooses from the whole
        /// list instead.
        /// </summary>
        public static EasterEgg findUncollectedEgg() {
            var listUncollectedEgg = new List<EasterEgg>();
            foreach (var eggData in listEgg) {
                if (!isEggCollected(eggData.index)) {
                    listUncollectedEgg.Add(eggData);
                }
            }

            if (listUncollectedEgg.Count > 0) {
                return Utils.randomOne(listUncollectedEgg);
            }

            return Utils.randomOne(listEgg);
        }
    }
}
