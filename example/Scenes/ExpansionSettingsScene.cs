// The expansion-settings panel (platform tuning), loaded over the play scene: its sliders, toggles and close button.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// ExpansionSettingsScene builds the tuning panel over a Canvas: ten sliders each with a text
    /// label, two pairs of toggles, a test-mode toggle and a close button, all under one Root with
    /// a CanvasGroup and all wired to ExpansionSettings.
    /// </summary>
    public static class ExpansionSettingsScene
    {
        public const string NAME = "TwistTheBall-PlatformJumper/Scene/ExpansionSettings";
        /// <summary>
        /// Slider ranges: lengths 0 to 3, decrements 0 to 0.05, basic length 0 to 2, speed 0 to
        /// 100, delta time -0.5 to 0.5, and ball size -50 to 100, from -MAX_PERCENT / 2 to
        /// MAX_PERCENT.
        /// </summary>
        const float MAX_LENGTH = 3f, MAX_DECREMENT = 0.05f, MAX_BASIC_LENGTH = 2f, MAX_PERCENT = 100f, MAX_DELTA_TIME = 0.5f;

        public static void build()
        {
            var panel = Kit.make("ExpansionSettings", null, typeof(Canvas), typeof(ExpansionSettings)).GetComponent<ExpansionSettings>();
            var root = panel.root = Kit.make("Root", panel.transform, typeof(RectTransform), typeof(CanvasGroup)).transform;

            // Each call creates the slider and its label and hands the label back through the out
            // field, so the panel's text fields are set in the same step.
            panel.sliderHeadLength = slider(root, "HeadLength", 0, MAX_LENGTH, out panel.textHeadLength, panel.onHeadLengthChanged);
            panel.sliderTailLength = slider(root, "TailLength", 0, MAX_LENGTH, out panel.textTailLength, panel.onTailLengthChanged);
            panel.sliderDerementPerPlatformHead = slider(root, "DecrementPerPlatformHead", 0, MAX_DECREMENT, out panel.textDecrementPerPlatformHead, panel.onDecrementPerPlatformHeadChanged);
            panel.sliderDecrementPerSecondHead = slider(root, "DecrementPerSecondHead", 0, MAX_DECREMENT, out panel.textDecrementPerSecondHead, panel.onDecrementPerSecondHeadChanged);
            panel.sliderDerementPerPlatformTail = slider(root, "DecrementPerPlatformTail", 0, MAX_DECREMENT, out panel.textDecrementPerPlatformTail, panel.onDecrementPerPlatformTailChanged);
            panel.sliderDecrementPerSecondTail = slider(root, "DecrementPerSecondTail", 0, MAX_DECREMENT, out panel.textDecrementPerSecondTail, panel.onDecrementPerSecondTailChanged);
            panel.sliderBasicLength = slider(root, "BasicLength", 0, MAX_BASIC_LENGTH, out panel.textBasicLength, panel.onBasicLengthChanged);
            panel.sliderSpeedOnJump = slider(root, "SpeedOnJump", 0, MAX_PERCENT, out panel.textSpeedOnJump, panel.onJumpSpeedChanged);
            // The only two ranges that go below zero: delta time is symmetric at ±0.5, while ball
            // size runs from -50 up to 100.
            panel.sliderDeltaTime = slider(root, "DeltaTime", -MAX_DELTA_TIME, MAX_DELTA_TIME, out panel.textDeltaTime, panel.onDeltaTimeChanged);
            panel.sliderBallSize = slider(root, "BallSize", -MAX_PERCENT / 2, MAX_PERCENT, out panel.textBallSize, panel.onBallSizeChanged);

            // each pair is a toggle group: one of "by platform" and "by time" is on
            panel.toggleDecrementByPlatformHead = pair(panel, root, "Head", out panel.toggleDecrementByTimeHead, out panel.disablingDecrementByPlatformHead, out panel.disablingDecrementByTimeHead);
            panel.toggleDecrementByPlatformTail = pair(panel, root, "Tail", out panel.toggleDecrementByTimeTail, out panel.disablingDecrementByPlatformTail, out panel.disablingDecrementByTimeTail);

            var testMode = Kit.make<Toggle>("ToggleTestMode", root);
            // The listener ignores the new value and passes the toggle itself.
            testMode.onValueChanged.AddListener(on => panel.onToggleTestMode(testMode));
            Kit.button("ButtonClose", root, panel.onClickButtonClose);
        }

        static Slider slider(Transform root, string name, float min, float max, out Text text, Action<Slider> changed)
        {
            var slider = Kit.make<Slider>("Slider" + name, root);
            slider.maxValue = max;
            slider.minValue = min;
            text = Kit.label("Text" + name, slider.transform);
            // The handler is given the slider, not the new value, so it reads whatever it needs
            // from the slider.
            slider.onValueChanged.AddListener(value => changed(slider));
            return slider;
        }

        static Toggle pair(ExpansionSettings panel, Transform root, string name, out Toggle byTime, out GameObject disablingByPlatform, out GameObject disablingByTime)
        {
            var byPlatform = Kit.make<Toggle>("ToggleByPlatform" + name, root);
            var time = byTime = Kit.make<Toggle>("ToggleByTime" + name, root);
            // Set before any listener is attached, so no listener runs and
            // onToggleExpansionDecrement is not called here.
            byPlatform.isOn = true;
            // Each overlay is an image child of its toggle; only the by-platform one starts
            // inactive, the by-time one stays active.
            disablingByPlatform = Kit.make("DisablingByPlatform" + name, byPlatform.transform, typeof(Image));
            disablingByPlatform.SetActive(false);
            disablingByTime = Kit.make("DisablingByTime" + name, time.transform, typeof(Image));
            // Each listener sets the other toggle to the opposite: turning by-platform off sets
            // by-time on, and by-time's listener then sets by-platform to false, the value it
            // already holds; onToggleExpansionDecrement runs once for each listener that fires.
            byPlatform.onValueChanged.AddListener(on => { time.isOn = !on; panel.onToggleExpansionDecrement(); });
            time.onValueChanged.AddListener(on => { byPlatform.isOn = !on; panel.onToggleExpansionDecrement(); });
            return byPlatform;
        }
    }
}
