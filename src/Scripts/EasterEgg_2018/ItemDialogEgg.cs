/*
 * Fills one dialog cell for an egg with its symbol and with its sprite, loaded from Resources by
 * name. A collected egg shows a tick at full opacity; an uncollected one shows no tick and is
 * dimmed to 40%.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QuaroNor.EasterEgg {
    public class ItemDialogEgg : MonoBehaviour {
        public GameObject tickIcon;
        public CanvasGroup canvasGroupEgg;
        public Text textSymbol;
        public Image imageEgg;

        public void setData(EasterEgg eggData) {
            textSymbol.text = eggData.symbol;
            imageEgg.sprite = Resources.Load<Sprite>("EggItems/sprites/" + eggData.eggSpriteName);
            if (EasterEggDirector.isEggCollected(eggData.index)) {
                tickIcon.SetActive(true);
                canvasGroupEgg.alpha = 1f;
            }
            else {
                tickIcon.SetActive(false);
                canvasGroupEgg.alpha = 0.4f;
            }
        }
    }
}
