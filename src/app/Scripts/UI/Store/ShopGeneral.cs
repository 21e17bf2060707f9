/*
 * Base for shop screens: subclasses supply setup, entry, exit and goback. While the screen is
 * enabled it stays registered with BackPressHandler, so a back press calls goback and reports the
 * press as handled.
 */
using DG.Tweening;
using UnityEngine;

namespace QuaroNor.UI
{
    public abstract class ShopGeneral : MonoBehaviour, BackPressListener
    {
        protected abstract void setupAppearanceValues();

        public abstract void startAppearanceEffect(TweenCallback onComplete = null);

        public abstract void startDisappearanceEffect(TweenCallback onComplete = null);


        public bool onBackPress()
        {
            goback();
            return true;
        }

        public abstract void goback();

        void OnEnable()
        {
            BackPressHandler.addListener(this);
        }

        void OnDisable()
        {
            BackPressHandler.removeListener(this);
        }
    }
}
