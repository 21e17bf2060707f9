// Every scene that the game's code loads and every prefab that Resources.Load asks for, each with its builder.
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Registrations fills EngineHost before boot: each scene goes in under its class's NAME with
    /// that class's build method, then the prefabs follow.
    /// </summary>
    public static class Registrations
    {
        /// <summary>
        /// Called from GameHost.setUp on every set-up, after the engine has been reset.
        /// </summary>
        public static void registerAll()
        {
            EngineHost.RegisterScene(BootScene.NAME, BootScene.build);
            EngineHost.RegisterScene(SongbookScene.NAME, SongbookScene.build);
            EngineHost.RegisterScene(PlayScene.NAME, PlayScene.build);
            EngineHost.RegisterScene(SummaryScene.NAME, SummaryScene.build);
            EngineHost.RegisterScene(ShopScene.NAME, ShopScene.build);
            EngineHost.RegisterScene(FreeShopScene.NAME, FreeShopScene.build);
            EngineHost.RegisterScene(DiamondStoreScene.NAME, DiamondStoreScene.build);
            EngineHost.RegisterScene(AchievementScene.NAME, AchievementScene.build);
            EngineHost.RegisterScene(SettingSceneScene.NAME, SettingSceneScene.build);
            EngineHost.RegisterScene(DailyRewardScene.NAME, DailyRewardScene.build);
            EngineHost.RegisterScene(DialogEasterEggScene.NAME, DialogEasterEggScene.build);
            EngineHost.RegisterScene(DialogLoginScene.NAME, DialogLoginScene.build);
            EngineHost.RegisterScene(DialogScene.NAME, DialogScene.build);
            EngineHost.RegisterScene(DialogConfirmBuyBallScene.NAME, DialogConfirmBuyBallScene.build);
            EngineHost.RegisterScene(LoadingSongScene.NAME, LoadingSongScene.build);
            EngineHost.RegisterScene(NewSongUnlockedScene.NAME, NewSongUnlockedScene.build);
            EngineHost.RegisterScene(ExpansionSettingsScene.NAME, ExpansionSettingsScene.build);
            // Prefabs come last, after every scene, through Prefabs.register.
            Prefabs.register();
        }
    }
}
