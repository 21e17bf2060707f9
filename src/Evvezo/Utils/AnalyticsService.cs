/*
 * Singleton analytics component whose Start and Update do nothing.
 */
using Firebase;
using Firebase.Analytics;
using UnityEngine;

namespace Evvezo.Utils
{
    public class AnalyticsService : SingletonMono<AnalyticsService>
    {

        void Start()
        {

        }

        void Update()
        {

        }
    }
}
