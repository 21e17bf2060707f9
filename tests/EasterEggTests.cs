/*
 * Checks the easter-egg event: the remote-config flag or already collected eggs turn it on, an egg
 * can be picked up while a featured song plays, and the egg dialog pays its diamond reward once.
 * collected counts the eggs EasterEggDirector reports as saved. open taps the song book's egg
 * basket and waits a second before and after the dialog appears, so its animations have run.
 */
using System.Linq;
using Firebase.RemoteConfig;
using QuaroNor;
using QuaroNor.EasterEgg;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class EasterEggTests : GameTest
    {
        /// <summary>
        /// CLAIMED is the prefs flag that is read as 1 once the reward has been paid.
        /// </summary>
        const string EVENT = "event_easter_egg_enabled", CLAIMED = "claimed_easter_egg_2018";
        const int REWARD = 100;

        static int collected => EasterEggDirector.listEgg.Count(egg => EasterEggDirector.isEggCollected(egg.index));

        [Fact]
        public void withTheEventOnAnEggLiesOnTheWayAndCollectingItSavesIt()
        {
            FirebaseRemoteConfig.setServerValue(EVENT, true);
            boot();
            Assert.True(EasterEggDirector.isEnabled);
            Assert.True(find<QuaroNor.UI.Songbook>().eggBasket.activeSelf);
            playFeaturedSong(true);
            runUntil(() => find<ItemEasterEgg3D>() != null, 20f);
            runUntil(() => collected == 1, 25f);
            var letters = find<QuaroNor.UI.CanvasManager>().easterEggGroup.GetComponentsInChildren<ItemEasterEgg>();
            Assert.Equal(EasterEggDirector.listEgg.Count, letters.Length);
            Assert.Single(letters, letter => letter.GetComponent<CanvasGroup>().alpha == 1f);
        }

        [Fact]
        public void theDialogShowsTheEggsAndPaysTheRewardOnceWhenAllAreCollected()
        {
            // Every egg is marked collected before boot and the remote flag is left unset, which
            // shows that collected eggs alone keep the event on.
            foreach (var egg in EasterEggDirector.listEgg) EasterEggDirector.setEggCollected(egg.index);
            boot();
            Assert.True(EasterEggDirector.isEnabled, "collected eggs keep the event on");
            int diamonds = User.main.diamonds;
            var dialog = open();
            // The dialog's template item is itself an ItemDialogEgg, so it is left out of the
            // count.
            var eggs = dialog.GetComponentsInChildren<ItemDialogEgg>().Where(item => item.gameObject != dialog.prefabItemEgg).ToArray();
            Assert.Equal(EasterEggDirector.listEgg.Count, eggs.Length);
            Assert.All(eggs, item => Assert.True(item.tickIcon.activeSelf));

            claimButton(dialog).onClick.Invoke();
            Assert.Equal(1, PlayerPrefs.GetInt(CLAIMED));
            Assert.Equal(diamonds + REWARD, User.main.diamonds);
            EngineHost.Run(2f);
            // A second tap after the payment closes the dialog. Opening it again and claiming once
            // more must leave the diamonds at exactly one reward.
            claimButton(dialog).onClick.Invoke();
            runUntil(() => find<DialogEasterEgg>() == null);

            claimButton(open()).onClick.Invoke();
            runUntil(() => find<DialogEasterEgg>() == null);
            Assert.Equal(diamonds + REWARD, User.main.diamonds);
        }

        static Button claimButton(DialogEasterEgg dialog) => dialog.buttonLabel.GetComponentInParent<Button>();

        static DialogEasterEgg open()
        {
            EngineHost.Run(1f);
            find<QuaroNor.UI.Songbook>().eggBasket.GetComponent<Button>().onClick.Invoke();
            runUntil(() => find<DialogEasterEgg>() != null);
            EngineHost.Run(1f);
            return find<DialogEasterEgg>();
        }
    }
}
