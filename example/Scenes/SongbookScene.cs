// Scene "Songbook": the song list with its lock states, the next-song card, the login, endless and rate items, the user's avatar, stars and diamonds, the footer's buttons and badges (Songbook).
using QuaroNor.UI;
using UnityEngine;
using UnityEngine.UI;
using static Host.Kit;

namespace Host
{
    public static class SongbookScene
    {
        public const string NAME = "TwistTheBall-PlatformJumper/Scene/Songbook";
        const int STARS_PER_SONG = 3;
        const int DISPLAY_NAME_CHARS = 15;
        static readonly Vector3 PREVIEW_HANDLE_POSITION = new Vector3(0, 100, 0);

        public static void build()
        {
            // The Songbook gets its own UI camera, named apart from the play scene's menu camera.
            Kit.uiCamera("Songbook Camera");
            var book = ui("Songbook", null).AddComponent<Songbook>();

            // The Scroll View and the Vertical Group both carry a CanvasGroup. The items below are
            // added to the group in order: next song, login, the first song, endless, rate, last
            // item.
            var list = book.verticleGroup = ui("Verticle Group", ui("Scroll View", book.transform, typeof(ScrollRect), typeof(CanvasGroup)).transform, typeof(VerticalLayoutGroup), typeof(CanvasGroup)).transform;
            book.itemNextSong = nextSong(list);
            var login = ui("Item Login", list).AddComponent<ItemLogin>();
            button("Button Login", login.transform, login.onClickButtonLogin);
            book.itemLogin = login.gameObject;
            // This song item is built directly into the list and then hidden; the other song items
            // come from prefabItemSong.
            book.firstItemSong = songItem(list);
            book.firstItemSong.SetActive(false);
            var endless = ui("Item Endless Mode", list).AddComponent<SongHolderEndless>();
            endless.textBestScore = label("Best Score", endless.transform);
            button("Button Play", endless.transform, endless.onClickButtonPlay);
            book.itemEndlessModeAbove = endless.gameObject;
            var rate = ui("Item Rate", list).AddComponent<ItemRate>();
            button("Button Rate", rate.transform, rate.onClickButtonRate);
            book.itemRate = rate.gameObject;
            book.lastItem = ui("Last Item", list).transform;
            // The prefab builds songItem with a null parent, the same builder FreeShopScene uses.
            book.prefabItemSong = EngineHost.Prefab(() => songItem(null));

            var menu = (book.menuRoot = ui("Menu", book.transform, typeof(CanvasGroup))).transform;
            book.topGradient = image("Top Gradient", menu);
            book.avatarGroup = ui("Avatar Group", menu);
            var user = ui("User Info", book.avatarGroup.transform).AddComponent<UserInfoGroupDirector>();
            // The avatar is an Image object that also gets a NetworkImage component.
            user.avatarImage = image("Avatar", user.transform).gameObject.AddComponent<NetworkImage>();
            user.displayNameDirector = ui("Display Name", user.transform).AddComponent<TextShrinkDirector>();
            // With numChars at 15, the display-name shrink director works to a 15-character limit.
            user.displayNameDirector.numChars = DISPLAY_NAME_CHARS;
            counter<StarUIDirector>("Stars", user.transform);
            book.diamondGroup = ui("Diamond Group", menu);
            // The diamond total gets a Button, so tapping the count calls
            // onClickButtonBuyMoreDiamond.
            counter<DiamondUIDirector>("Diamonds", book.diamondGroup.transform).AddComponent<Button>().onClick.AddListener(book.onClickButtonBuyMoreDiamond);
            book.eggBasket = button("Egg Basket", menu, book.openDialogEasterEgg).gameObject;

            book.footerGroup = ui("Footer Group", menu);
            var footer = ui("Footer", book.footerGroup.transform).transform;
            button("Button Shop", footer, book.openShop);
            button("Button Free Shop", footer, book.openFreeShop);
            // The achievement and daily-reward buttons each get a badge whose notification
            // component sits on the badge object.
            badge<AchievementNotification>(button("Button Achievement", footer, book.openAchievementScene).transform);
            badge<DailyRewardNotification>(button("Button Daily Reward", footer, book.openDailyReward).transform);
            button("Button Leaderboard", footer, book.openLeaderboard);
            button("Button Settings", footer, book.openSettingScene);
        }

        // the disc that previews a song, and the progress ring around it with its seek handle
        internal static void disc(SongHolderGeneral holder, Transform parent)
        {
            var disc = button("Disc", parent, holder.OnClickButtonPreview);
            // The disc's rotation is added disabled, so the disc stands still until something
            // enables it.
            holder.discRotateOverTime = disc.gameObject.AddComponent<RotateOverTime>();
            holder.discRotateOverTime.enabled = false;
            holder.previewProgress = image("Preview Progress", parent).gameObject;
            // The seek handle is placed 100 units above the centre of the progress ring, which is
            // its parent.
            ui("Handle", holder.previewProgress.transform, typeof(PreviewProgressDirector)).transform.localPosition = PREVIEW_HANDLE_POSITION;
            // The progress ring is built hidden.
            holder.previewProgress.SetActive(false);
        }

        internal static GameObject songItem(Transform parent)
        {
            // A null parent builds the item on its own, as the prefab builder does; a transform
            // places it in a list.
            var holder = ui("Item Song", parent).AddComponent<SongHolder>();
            var t = holder.transform;
            holder.title = label("Title", t);
            holder.descriptionText = label("Description", t).gameObject.AddComponent<LocalizedMappingText>();
            // The description uses the "stars_to_unlock" phrase.
            holder.descriptionText.phraseName = "stars_to_unlock";
            disc(holder, t);
            holder.starLevel = ui("Star Level", t).transform;
            // With STARS_PER_SONG at 3, three "Star" images go under the star level, which starts
            // hidden.
            for (int i = 0; i < STARS_PER_SONG; i++) image("Star", holder.starLevel);
            holder.starLevel.gameObject.SetActive(false);
            holder.buttonPlay = button("Button Play", t, holder.onClickButtonPlay).gameObject;
            // The play button and the watch-ads button start hidden, while the locked group starts
            // shown, so a fresh item shows the locked state.
            holder.buttonPlay.SetActive(false);
            holder.lockedGroup = image("Locked Group", t).gameObject;
            holder.btnWatchAds = button("Button Watch Ads", t, holder.onBtnWatchClick).gameObject;
            holder.btnWatchAds.SetActive(false);
            return holder.gameObject;
        }

        static ItemNextSong nextSong(Transform parent)
        {
            var item = ui("Item Next Song", parent).AddComponent<ItemNextSong>();
            item.title = label("Title", item.transform);
            var disc = button("Disc", item.transform, item.onClickButtonPreview).gameObject;
            // Both the disc and the play button get a CanvasGroup.
            disc.AddComponent<CanvasGroup>();
            item.disc = disc.transform;
            item.discRotateOverTime = disc.AddComponent<RotateOverTime>();
            item.discRotateOverTime.enabled = false;
            item.discZoomingBg = image("Zooming Bg", disc.transform).transform;
            item.iconPlaying = image("Icon Playing", disc.transform).gameObject;
            // Of the two icons, "Icon Playing" starts hidden and "Icon Unplaying" shown.
            item.iconPlaying.SetActive(false);
            item.iconUnplaying = image("Icon Unplaying", disc.transform).gameObject;
            var play = button("Button Play", item.transform, item.onClickButtonPlay).gameObject;
            play.AddComponent<CanvasGroup>();
            item.buttonPlay = play.transform;
            return item;
        }

        // a total (stars or diamonds): its director, the "Icon" that rewards fly to, and the number
        internal static GameObject counter<T>(string name, Transform parent) where T : Component
        {
            // The child must keep the name "Icon": SummaryScene looks it up with Find("Icon") to
            // attach its seed image.
            var go = ui(name, parent, typeof(Image), typeof(T));
            image("Icon", go.transform);
            label("Text", go.transform);
            return go;
        }

        static void badge<T>(Transform parent) where T : Component
        {
            // The badge is an Image holding the notification component, with a "Text" label inside
            // it.
            label("Text", ui("Badge", parent, typeof(Image), typeof(T)).transform);
        }
    }
}
