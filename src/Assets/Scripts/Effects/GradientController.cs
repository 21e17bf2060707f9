/*
 * Owns the full-screen gradient behind the game and its decorations. The top and bottom colors are
 * shader properties on gameBackground's material, either set at once or blended by one tagged
 * tween, and currentColor is updated on every path so a new blend starts from what is shown. Start
 * picks a random out-of-game gradient, scatters 10 to 19 stars and starts a loop that sends
 * meteors across the screen. A separately stored gradient, set by setNomalColor, is what
 * resetBackgroundColor returns to.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using DG.Tweening;
namespace QuaroNor
{
    [Serializable]
    public class GradientColor
    {
        public Color top, bottom;
        public GradientColor(Color top, Color bottom)
        {
            this.top = top;
            this.bottom = bottom;
        }

    }
    public class GradientController : MonoBehaviour
    {

        /// <summary>
        /// Set in Awake; the last GradientController to wake is the one reached through it.
        /// </summary>
        internal static GradientController instance;
        public List<GradientColor> colorOutGame;
        GradientColor colorInGameZeroCombo;
        GradientColor currentColor;
        public Transform meteorGroup, starlightGroup;
        public UnityEngine.Object meteorPrefab;

        public Image gameBackground;
        /// <summary>
        /// Tween id shared by every color blend, so any new color change can kill a blend still
        /// running.
        /// </summary>
        int tweenerColorId = 2018;
        public static void createGradientBackground()
        {
            // Reuses an existing background found by name; the rename drops the clone suffix so
            // the next Find matches, and DontDestroyOnLoad keeps it across scene loads.
            GameObject bg = GameObject.Find("GameBackground");
            if (bg == null)
            {
                bg = Instantiate(Resources.Load("GameBackground")) as GameObject;
                bg.name = "GameBackground";
                DontDestroyOnLoad(bg);
            }
        }

        private void Awake()
        {
            instance = this;
        }

        private void Start()
        {
            // This instant set also fills currentColor, which later blends read as their starting
            // color.
            GradientColor color = colorOutGame[UnityEngine.Random.Range(0, colorOutGame.Count)];
            changeBackgroundColor(color.top, color.bottom);
            createStarlights();
            StartCoroutine(makeMeteorShower());
        }

        public void setColorOutGame(float time = 1)
        {
            print("setColorOutGame: ");
            changeBackgroundColorOverTime(colorOutGame[UnityEngine.Random.Range(0, colorOutGame.Count)], time);
        }

        public void changeBackgroundColor(Color top, Color bottom)
        {
            print("changeBackgroundColor: ");
            // Killing the blend first keeps a running tween from overwriting this color on its
            // next step.
            DOTween.Kill(tweenerColorId);
            gameBackground.material.SetColor("_TopColor", top);
            gameBackground.material.SetColor("_BottomColor", bottom);
            currentColor = new GradientColor(top, bottom);
        }

        public void changeBackgroundColorOverTime(GradientColor to, float time)
        {
            print("changeBackgroundColorOverTime: " + time);
            DOTween.Kill(tweenerColorId);
            if (time <= 0)
            {
                gameBackground.material.SetColor("_TopColor", to.top);
                gameBackground.material.SetColor("_BottomColor", to.bottom);
                currentColor = to;
                return;
            }
            // Blends from whatever is on screen: at t = 0.5 each end is the midpoint of its two
            // colors. currentColor is updated every step, so an interrupted blend hands its
            // halfway color to the next one.
            GradientColor from = currentColor;
            DOVirtual.Float(0, 1, time, t =>
            {
                Color top = Color.Lerp(from.top, to.top, t);
                Color bottom = Color.Lerp(from.bottom, to.bottom, t);
                gameBackground.material.SetColor("_TopColor", top);
                gameBackground.material.SetColor("_BottomColor", bottom);
                currentColor = new GradientColor(top, bottom);
            }).SetId(tweenerColorId).SetEase(Ease.Linear);
        }

        public GradientColor getCurrentColor()
        {
            return currentColor;
        }

        public void setNomalColor(GradientColor colors)
        {
            print("setNomalColor: ");
            colorInGameZeroCombo = colors;
        }
        public void resetBackgroundColor()
        {
            print("resetBackgroundColor: ");
            // Does nothing until setNomalColor has supplied a gradient.
            if (colorInGameZeroCombo != null)
            {
                changeBackgroundColor(colorInGameZeroCombo.top, colorInGameZeroCombo.bottom);
                // Points currentColor at the stored object itself rather than at the copy made by
                // changeBackgroundColor.
                currentColor = colorInGameZeroCombo;
            }
        }

        void createStarlights()
        {
            // The integer Range excludes its upper bound, so 10 to 19 stars, spread over the
            // expanded screen rect around the group's center.
            int total = UnityEngine.Random.Range(10, 20);
            for (int i = 0; i < total; i++)
            {
                GameObject starlight = Instantiate(Resources.Load("Starlight") as GameObject, starlightGroup);
                starlight.transform.localScale = Vector3.one * UnityEngine.Random.Range(0.3f, 1f);
                starlight.transform.localPosition = new Vector2(UnityEngine.Random.Range(-Device.expandedWidth / 2, Device.expandedWidth / 2),
                    UnityEngine.Random.Range(-Device.expandedHeight / 2, Device.expandedHeight / 2));
                // Every third star blinks: i = 0, 3, 6 and 9, so 4 of 10.
                if (i % 3 == 0)
                    starlight.AddComponent<StarBlinker>();
            }
        }

        IEnumerator makeMeteorShower()
        {
            while (true)
            {
                // Loops until the object is disabled or destroyed; each wave holds 1 or 2 meteors,
                // as the upper bound is excluded.
                yield return new WaitForSeconds(20);
                int numMeteor = UnityEngine.Random.Range(1, 3);
                for (int i = 0; i < numMeteor; i++)
                {
                    createMeteor();
                }
            }
        }

        void createMeteor()
        {
            Meteor meteor = new Meteor();
            GameObject meteorObject = Instantiate(meteorPrefab) as GameObject;
            Transform meteorTransform = meteorObject.transform;
            meteorTransform.SetParent(meteorGroup);
            meteorTransform.localPosition = meteor.position;
            meteorTransform.localEulerAngles = Vector3.forward * meteor.rotation;
            meteorTransform.localScale = Vector3.one * meteor.scale;
            // The child travels 2.5 expanded widths divided by the meteor's scale, so the distance
            // on screen stays near 2.5 widths: at scale 0.5 it moves 5 widths locally. The
            // rotation tilts the path, and the object is destroyed when the move ends.
            meteorTransform.GetChild(0).DOLocalMoveX(-Device.expandedWidth * 2.5f / meteor.scale, UnityEngine.Random.Range(3.5f, 6))
            .SetDelay(meteor.delay).SetEase(Ease.Linear).OnComplete(() =>
            {
                Destroy(meteorObject);
            });
        }


    }

    public class Meteor
    {
        /// <summary>
        /// Matches the 20 s wave interval, so start delays spread a wave's meteors over the gap
        /// until the next wave.
        /// </summary>
        internal const float timeToAppear = 20;
        internal float delay;
        internal float scale;
        internal float rotation;
        internal Vector3 position;
        public Meteor()
        {
            delay = UnityEngine.Random.Range(0, timeToAppear);
            scale = UnityEngine.Random.Range(0.2f, 0.9f);
            rotation = UnityEngine.Random.Range(20f, 45f);
            // Starts just past the right edge, 0.51 of the width from center, at a height from 0.2
            // below to 0.75 above center in units of the expanded height.
            position = new Vector3(Device.expandedWidth * 0.51f, UnityEngine.Random.Range(-0.2f, 0.75f) * Device.expandedHeight, 0);
        }
    }
}
