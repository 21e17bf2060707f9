// Scene "NewSongUnlocked": the songs that the stars just unlocked, the first one previewing (UnlockedSongScene, UnlockedSongHolder).
using QuaroNor.UI;
using UnityEngine;
using UnityEngine.UI;
using static Host.Kit;

namespace Host
{
    public static class NewSongUnlockedScene
    {
        public const string NAME = "TwistTheBall-PlatformJumper/Scene/NewSongUnlocked";

        public static void build()
        {
            Transform panel;
            // The dialog gets only the list and the holder prefab; the holders are added into
            // "Content" from that prefab.
            var dialog = dialog<UnlockedSongScene>(out panel);
            dialog.listview = ui("Listview", panel, typeof(ScrollRect)).transform;
            ui("Content", dialog.listview, typeof(VerticalLayoutGroup));
            dialog.prefabSongHolder = EngineHost.Prefab(songHolder);
        }

        static GameObject songHolder()
        {
            var holder = ui("Unlocked Song Holder", null).AddComponent<UnlockedSongHolder>();
            ((RectTransform)holder.transform).sizeDelta = new Vector2(900, 250);
            holder.textSongTitle = label("Title", holder.transform);
            // The disc and preview ring are built by the same SongbookScene.disc helper that the
            // song list uses.
            SongbookScene.disc(holder, holder.transform);
            button("Button Play", holder.transform, holder.onClickButtonPlay);
            return holder.gameObject;
        }
    }
}
