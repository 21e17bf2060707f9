// Jobs 20 (dialogs and the popup queue), 21 (back button), 18 (rate-us flow), and the rules they rest on.
using System.Collections.Generic;
using System.Linq;
using Host;
using QuaroNor;
using QuaroNor.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class DialogTests : GameTest
    {
        /// <summary>
        /// Sets today as the daily reward's last claimed date before boot, so no reward is due when
        /// the book opens. It then waits for the book's animation to end, plus one more second.
        /// </summary>
        static void songbook()
        {
            PlayerPrefs.SetString("daily_reward_last_claimed_date", System.DateTime.Now.ToString("yyyyMMdd"));
            boot();
            runUntil(() => !find<Songbook>().isAnimating);
            EngineHost.Run(1f);
        }

        /// <summary>
        /// Waits for a dialog, lets it open for half a second, then checks that the group for the
        /// button count is active. Counts 1, 2 and 3 pick indexes 0, 1 and 2 of the array.
        /// </summary>
        static DialogSampleScript shown(int buttons)
        {
            runUntil(() => find<DialogSampleScript>() != null);
            EngineHost.Run(0.5f);
            var dialog = find<DialogSampleScript>();
            Assert.True(new[] { dialog.group1Button, dialog.group2Buttons, dialog.group3Buttons }[buttons - 1].activeSelf);
            return dialog;
        }

        // taps a button of the dialog on screen and waits until the dialog is gone
        static void tap(int buttons, int index)
        {
            var dialog = shown(buttons);
            var group = new[] { dialog.group1Button, dialog.group2Buttons, dialog.group3Buttons }[buttons - 1];
            group.transform.GetChild(index).GetComponent<Button>().onClick.Invoke();
            // Unity overloads == for its objects, so this turns true once the dialog is destroyed,
            // even though the C# reference is still set.
            runUntil(() => dialog == null);
        }

        [Theory]
        [InlineData(1, 0, "1")]
        [InlineData(2, 1, "2")]
        [InlineData(3, 2, "3")]
        public void aDialogShowsItsButtonsCallsTheTappedOnesActionAndUnloads(int buttons, int index, string called)
        {
            songbook();
            string done = "";
            // Each case opens one of the three dialog kinds and taps one button. For example,
            // index 2 of the three-button dialog must run only the third handler, which leaves
            // done as "3".
            var listener = buttons == 1 ? DialogUtil.showDialogConfirm("Title", "Body", "OK")
                : buttons == 2 ? DialogUtil.showDialog2Buttons("Title", "Body", "No", "Yes")
                : DialogUtil.showDialog3Buttons("Title", "Body", "Later", "Rate", "Never");
            // All three handlers are set even on dialogs with fewer buttons, so a tap that reached
            // the wrong handler would show up as a different digit.
            listener.setOnButton1Click(() => done += "1").setOnButton2Click(() => done += "2").setOnButton3Click(() => done += "3");
            Assert.Equal("Title", shown(buttons).dialogTitle.text);
            tap(buttons, index);
            Assert.Equal(called, done);
            // The dialog lives in its own scene named Dialog, which must be unloaded once the
            // dialog closes.
            Assert.DoesNotContain("Dialog", EngineHost.loadedScenes);
        }

        [Fact]
        public void thePopupQueueShowsTheNextPopupOnlyAfterThePreviousIsDismissed()
        {
            var shownPopups = new List<string>();
            var dismiss = new List<UnityEngine.Events.UnityAction>();
            foreach (var name in new[] { "a", "b", "c" })
                PopupQueue.enqueue(new DelegatePopup().delegateShow(onDismiss => { shownPopups.Add(name); dismiss.Add(onDismiss); }));
            // The first popup shows as soon as it is enqueued; b and c wait until the popup before
            // them calls its dismiss action.
            Assert.Equal(new[] { "a" }, shownPopups);
            dismiss[0]();
            Assert.Equal(new[] { "a", "b" }, shownPopups);
            dismiss[1]();
            dismiss[2]();
            // Once every queued popup has been dismissed, d shows at once, even though its show
            // never calls dismiss.
            PopupQueue.enqueue(new DelegatePopup().delegateShow(onDismiss => shownPopups.Add("d")));
            Assert.Equal(new[] { "a", "b", "c", "d" }, shownPopups);
        }

        // a queue cleared while its first item is on: that item's end leaves the item queued after the clear on, and the next one waits for it
        [Fact]
        public void aQueueClearedWhileItsFirstItemIsOnGoesOnWithWhatIsQueuedAfter()
        {
            var shown = new List<string>();
            var dismiss = new List<UnityEngine.Events.UnityAction>();
            System.Func<string, Popup> popup = name => new DelegatePopup().delegateShow(onDismiss => { shown.Add(name); dismiss.Add(onDismiss); });
            PopupQueue.enqueue(popup("a"));
            PopupQueue.clear();
            PopupQueue.enqueue(popup("b"));
            // Dismissing a, which was on when the queue was cleared, still starts b, the item
            // queued after the clear. c, queued after b started, then waits for b's dismiss.
            dismiss[0]();
            PopupQueue.enqueue(popup("c"));
            Assert.Equal(new[] { "a", "b" }, shown);
            dismiss[1]();
            Assert.Equal(new[] { "a", "b", "c" }, shown);

            // the cloud calls' queue of actions
            var started = new List<string>();
            var complete = new List<System.Action>();
            System.Func<string, GeneralAction> action = name => new DelegateAction().delegateStart(onComplete => { started.Add(name); complete.Add(onComplete); });
            // ActionQueue is held to the same rule as PopupQueue, with each action's complete
            // callback in place of dismiss.
            var actions = new ActionQueue();
            actions.enqueue(action("a"));
            actions.clear();
            actions.enqueue(action("b"));
            complete[0]();
            actions.enqueue(action("c"));
            Assert.Equal(new[] { "a", "b" }, started);
            complete[1]();
            Assert.Equal(new[] { "a", "b", "c" }, started);
        }

        [Fact]
        public void backClosesTheTopMostDialogThenTheSettings()
        {
            songbook();
            // Back on the song book opens a two-button dialog. A second back closes that dialog,
            // and Application.Quit must not show up in the host's log.
            EngineHost.PressBack();
            shown(2);
            EngineHost.PressBack();
            runUntil(() => !EngineHost.loadedScenes.Contains("Dialog"));
            Assert.DoesNotContain("Application.Quit", EngineHost.log);
            Assert.NotNull(find<Songbook>());

            // From the settings scene, back must unload only that scene and must not bring up the
            // dialog on the song book.
            click("Button Settings");
            runUntil(() => EngineHost.loadedScenes.Contains("SettingScene"));
            EngineHost.Run(2f);
            EngineHost.PressBack();
            runUntil(() => !EngineHost.loadedScenes.Contains("SettingScene"));
            EngineHost.Run(1f);
            Assert.Null(find<DialogSampleScript>());
        }

        /// <summary>
        /// The prefs key and the wait and play count the rate flow is checked against: five plays,
        /// then 120 seconds.
        /// </summary>
        const string NEED_SHOW_RATE_DIALOG = "NEED_SHOW_RATE_DIALOG";
        const float RATE_DELAY = 120f;
        const int PLAYS = 5;

        // the player idles in the song book (long frames: nothing moves meanwhile)
        static void idle(float seconds)
        {
            // One-second frames let 120 seconds pass in 120 frames. The old frame time is restored
            // even if Run throws, so later waits in the test keep short frames.
            float frame = EngineHost.frameTime;
            EngineHost.frameTime = 1f;
            try { EngineHost.Run(seconds); }
            finally { EngineHost.frameTime = frame; }
        }

        static RateUsManager rateDue()
        {
            // Adds PLAYS plays to the RateUsManager that getInstance returns.
            var rate = RateUsManager.getInstance();
            for (int i = 0; i < PLAYS; i++) rate.increCounter();
            return rate;
        }

        [Fact]
        public void theRateDialogComesAfterEnoughPlaysAndTimeAndRateOpensTheStore()
        {
            songbook();
            var rate = rateDue();
            // Plays alone are not enough: the dialog becomes due only after RATE_DELAY more
            // seconds.
            Assert.False(rate.needShowRateDialog());
            idle(RATE_DELAY);
            Assert.True(rate.needShowRateDialog());
            PopupQueue.enqueue(rate);
            // The first step shows two buttons, and index 1 leads to the three-button step, where
            // index 1 opens Constant.ANDROIDURL.
            tap(2, 1);
            tap(3, 1);
            Assert.Contains("Application.OpenURL: " + Constant.ANDROIDURL, EngineHost.log);
            // Both prefs default to 1 here, so reading 0 proves rating wrote them. Five further
            // plays must then not make the dialog due again.
            Assert.Equal(0, PlayerPrefs.GetInt(NEED_SHOW_RATE_DIALOG, 1));
            Assert.Equal(0, PlayerPrefs.GetInt("NEED_SHOW_YES_NO_DIALOG", 1));
            Assert.False(rateDue().needShowRateDialog());
        }

        [Theory]
        [InlineData(0, 1)]
        [InlineData(2, 0)]
        public void laterAsksAgainAfterMorePlaysAndTimeNeverDoesNot(int button, int stillAsking)
        {
            // Marks the yes/no step as done, so the rate dialog opens straight at its three-button
            // step.
            PlayerPrefs.SetInt("NEED_SHOW_YES_NO_DIALOG", 0);
            songbook();
            var rate = rateDue();
            idle(RATE_DELAY);
            PopupQueue.enqueue(rate);
            // Button 0 keeps NEED_SHOW_RATE_DIALOG at 1, so the dialog is due again after more
            // plays and the delay. Button 2 writes 0, so it never is. In both cases plays without
            // the wait are not enough.
            tap(3, button);
            Assert.Equal(stillAsking, PlayerPrefs.GetInt(NEED_SHOW_RATE_DIALOG, 1));
            Assert.False(rateDue().needShowRateDialog());
            idle(RATE_DELAY);
            Assert.Equal(stillAsking == 1, rate.needShowRateDialog());
        }
    }
}
