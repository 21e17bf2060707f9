// Unity's part of the game, no more: the Parse stand-in, remote config, the scenes and prefabs, the boot and the loop.
using System;
using System.IO;
using Firebase.RemoteConfig;
using ParseServer;
using QuaroNor;
using UnityEngine;

namespace Host
{
    public static class GameHost
    {
        public const float BOOT_TIMEOUT = 30f;

        public static ParseServerStandIn server;

        // a clean engine, a fresh persistent-data folder and the game's scenes and prefabs registered
        public static void setUp()
        {
            EngineHost.Reset();
            EngineHost.persistentDataPath = Directory.CreateTempSubdirectory("twisttheball").FullName;
            if (server == null)
            {
                server = new ParseServerStandIn();
                server.appId = Constant.ANDROID_APP_ID;
                server.start(ParseServerStandIn.freePort());
            }
            FirebaseRemoteConfig.setServerValue("server_url", server.baseUrl + "/parse");

            EngineHost.RegisterScene(BootScene.NAME, BootScene.build);
            Registrations.registerAll();
        }

        // builds the boot scene and runs the loop until the song book is up
        public static bool boot()
        {
            SceneManagerLoad(BootScene.NAME);
            return EngineHost.RunUntil(() => UnityEngine.Object.FindObjectOfType<QuaroNor.UI.Songbook>() != null, BOOT_TIMEOUT);
        }

        static void SceneManagerLoad(string name)
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene(name);
        }
    }
}
