/*
 * Shows one egg's symbol in a scene item. setData stores the egg so updateUI can refresh it later:
 * a white label and full alpha when collected, a black label at 30% alpha otherwise, through a
 * CanvasGroup on the same object.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QuaroNor.EasterEgg {
    public class ItemEasterEgg : MonoBehaviour {
        public Text label;

        private EasterEgg eggData;

        internal void setData(EasterEgg eggData) {
            this.eggData = eggData;
            updateUI();
        }

        internal void updateUI() {
            label.text = eggData.symbol;
            if (EasterEggDirector.isEggCollected(eggData.index)) {
                label.color = Color.white;
                GetComponent<CanvasGroup>().alpha = 1;
            }
            else {
                label.color = Color.black;
                GetComponent<CanvasGroup>().alpha = 0.3f;
            }
        }
    }
}
