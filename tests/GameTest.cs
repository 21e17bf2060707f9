// Every test starts from a clean engine, PlayerPrefs and game state, with the host's scenes registered; tests share the engine, so none runs in parallel.
using System;
using Host;
using UnityEngine;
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
            Assert.True(GameHost.boot(), "the song book did not come up: " + string.Join("\n", EngineHost.errors));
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
