// Every test starts from a clean engine, PlayerPrefs and game state, with the host's scenes registered; tests share the engine, so none runs in parallel.
using System;
using System.Threading;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public abstract class GameTest : IDisposable
    {
        protected GameTest()
        {
            GameHost.setUp();
        }

        public void Dispose()
        {
            EngineHost.Reset();
        }

        protected static void boot()
        {
            // remote config answers on a pool thread that simulated time can outrun on a busy machine: each boot frame gives it a millisecond
            SceneManager.LoadScene(BootScene.NAME);
            Assert.True(EngineHost.RunUntil(() => { Thread.Sleep(1); return find<QuaroNor.UI.Songbook>() != null; }, GameHost.BOOT_TIMEOUT), "the song book did not come up: " + string.Join("\n", EngineHost.errors));
        }

        protected static void runUntil(Func<bool> condition, float seconds = 30f)
        {
            Assert.True(EngineHost.RunUntil(condition, seconds), "timed out");
        }

        protected static T find<T>() where T : UnityEngine.Object
        {
            return UnityEngine.Object.FindObjectOfType<T>();
        }
    }
}
