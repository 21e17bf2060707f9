// Unity's part of the game, no more: the Parse stand-in, remote config, the scenes and prefabs, the boot and the loop.
using System;
using System.IO;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using System.Threading;
using Firebase.RemoteConfig;
using ParseServer;
using QuaroNor;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    public static class GameHost
    {
        public const float BOOT_TIMEOUT = 30f;

        public static ParseServerStandIn server;

        static string dataFolder;

        // a clean engine, a fresh persistent-data folder (the previous session's goes, the last one when the process ends),
        // the stand-ins at their first state and the game's scenes and prefabs registered
        public static void setUp()
        {
            EngineHost.Reset();
            if (dataFolder == null) AppDomain.CurrentDomain.ProcessExit += (sender, e) => Directory.Delete(dataFolder, true);
            else Directory.Delete(dataFolder, true);
            EngineHost.persistentDataPath = dataFolder = Directory.CreateTempSubdirectory("twisttheball").FullName;
            resetGameStatics();
            IronSource.standInReset();
            ChartboostSDK.Chartboost.standInReset();
            UnityEngine.Purchasing.StandInStore.standInReset();
            Facebook.Unity.FB.standInReset();
            Google.GoogleSignIn.standInReset();
            CloudOnce.Cloud.standInReset();
            NativeShare.standInReset();
            MNAndroidNative.standInReset();
            MNIOSNative.standInReset();
            Firebase.Analytics.FirebaseAnalytics.standInReset();
            UnityEngine.Analytics.Analytics.standInReset();
            AppsFlyer.standInReset();
            Tapstream.standInReset();
            Fabric.Answers.Answers.standInReset();
            GoogleAnalyticsV3.standInReset();
            FirebaseRemoteConfig.standInReset();
            Lean.Localization.LeanLocalization.standInReset();
            if (server == null)
            {
                server = new ParseServerStandIn();
                server.appId = Constant.ANDROID_APP_ID;
                server.start(ParseServerStandIn.freePort());
            }
            FirebaseRemoteConfig.setServerValue("server_url", server.baseUrl + "/parse");
            Registrations.registerAll();
        }

        // each Unity play session starts in a fresh domain: the game's static fields go back to their first values,
        // and the type initialisers run again at boot, reading the PlayerPrefs present then
        static Dictionary<FieldInfo, object> firstStatics;
        static readonly List<Action> typeInitialisers = new List<Action>();

        // the initialisers run in the assembly's order, each called through IL, as reflection's TypeInitializer.Invoke runs none a second time
        static void addTypeInitialiser(Type type)
        {
            if (type.TypeInitializer == null) return;
            var initialiser = new DynamicMethod(type.Name + ".cctor", null, null, type, true);
            initialiser.GetILGenerator().Emit(OpCodes.Call, type.TypeInitializer);
            initialiser.GetILGenerator().Emit(OpCodes.Ret);
            typeInitialisers.Add((Action)initialiser.CreateDelegate(typeof(Action)));
        }

        static void resetGameStatics()
        {
            const BindingFlags STATICS = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            // one copy per object across all the fields, so fields that share an object still share its copy
            var copies = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (firstStatics == null)
            {
                firstStatics = new Dictionary<FieldInfo, object>();
                foreach (var type in typeof(GameSystem).Assembly.GetTypes())
                {
                    if (type.ContainsGenericParameters) continue;
                    RuntimeHelpers.RunClassConstructor(type.TypeHandle);
                    addTypeInitialiser(type);
                    foreach (var field in type.GetFields(STATICS))
                        if (!field.IsLiteral && !field.IsInitOnly) firstStatics[field] = copy(field.GetValue(null), copies);
                }
                return;
            }
            foreach (var entry in firstStatics)
                entry.Key.SetValue(null, copy(entry.Value, copies));
        }

        static readonly MethodInfo MEMBERWISE_CLONE = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        static object copy(object value, Dictionary<object, object> copies)
        {
            if (value == null || value is string || value is Delegate || value is Type || value is UnityEngine.Object || value.GetType().IsValueType) return value;
            if (copies.TryGetValue(value, out var done)) return done;
            if (value is Array array)
            {
                var arrayCopy = (Array)array.Clone();
                copies[value] = arrayCopy;
                if (!array.GetType().GetElementType().IsValueType)
                    for (int i = 0; i < array.Length; i++) arrayCopy.SetValue(copy(array.GetValue(i), copies), i);
                return arrayCopy;
            }
            var result = MEMBERWISE_CLONE.Invoke(value, null);
            copies[value] = result;
            for (var type = value.GetType(); type != null; type = type.BaseType)
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    field.SetValue(result, copy(field.GetValue(result), copies));
            return result;
        }

        // builds the boot scene and runs the loop until the song book is up; remote config answers on a pool thread
        // that simulated time can outrun on a busy machine, so each boot frame gives it a millisecond
        public static bool boot()
        {
            foreach (var initialiser in typeInitialisers) initialiser();
            SceneManager.LoadScene(BootScene.NAME);
            return EngineHost.RunUntil(() => { Thread.Sleep(1); return UnityEngine.Object.FindObjectOfType<QuaroNor.UI.Songbook>() != null; }, BOOT_TIMEOUT);
        }
    }
}
