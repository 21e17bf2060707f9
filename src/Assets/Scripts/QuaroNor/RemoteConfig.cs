/*
 * Wraps Firebase Remote Config as one lazily created shared instance with three settings: a server
 * URL, a maximum continue count and an easter-egg event flag. Init registers local defaults,
 * starts a fetch, and in the continuation activates the fetched values, logs them and calls the
 * supplied callback. The getters read whatever values are active when called, so callers who need
 * fetched values should wait for that callback.
 */
using System;
using System.Collections.Generic;
using Firebase.RemoteConfig;
using System.Threading.Tasks;
using UnityEngine;





namespace QuaroNor{


	public class RemoteConfig{

		private static RemoteConfig instance;

		private Dictionary<string,object> defaults;

		private string KEY_SERVER_URL = "server_url";

		private string SERVER_URL_DEFAUL = "https://parse-server.example/parse";

		private string SERVER_URL_TEST = "http://localhost:8081/parse";


		private string KEY_MAX_TIME_CONTINUE = "KEY_MAX_TIME_CONTINUE";
		private long MAX_TIME_CONTINUE_DEFAULT = 3;

		private string KEY_ENABLE_EVENT_EASTER_EGG = "event_easter_egg_enabled";

		private RemoteConfig()
		{
			 
		}


		public static RemoteConfig getInstance()
		{
			if(instance == null)
			{
				instance = new RemoteConfig();
			}
			return instance;
		}

		private void logDebug()
		{
			Debug.Log("RemoteConfig:SERVER_URL="+getParseURL());
			Debug.Log("RemoteConfig:MAX_TIME_CONTINUE="+getMaxTimeContinue());
			Debug.Log("RemoteConfig:ENABLE_EVENT_EASTER_EGG="+checkEasterEggEventEnabled());
		}
		/// <summary>
		/// The continuation never checks the task state, so activation, logging and onComplete run
		/// even when the fetch fails; the defaults registered here still apply. Each call builds a
		/// fresh dictionary, so calling init again does not throw on duplicate keys.
		/// </summary>
		public void init(Action onComplete)
		{
			this.defaults = new Dictionary<string, object>();
			this.defaults.Add(KEY_SERVER_URL, SERVER_URL_DEFAUL);
			this.defaults.Add(KEY_MAX_TIME_CONTINUE,MAX_TIME_CONTINUE_DEFAULT);
			this.defaults.Add(KEY_ENABLE_EVENT_EASTER_EGG,false);
			FirebaseRemoteConfig.SetDefaults(this.defaults);
			FirebaseRemoteConfig.FetchAsync().ContinueWith((Task t) =>
			{
				FirebaseRemoteConfig.ActivateFetched();
				logDebug();
				onComplete();
			});
		}

		public string getParseURL()
		{
			return FirebaseRemoteConfig.GetValue(KEY_SERVER_URL).StringValue;
		}


		public int getMaxTimeContinue()
		{
			// The remote value is a long and is cast to int, so values beyond the int range are
			// truncated; the default is 3.
			return (int)FirebaseRemoteConfig.GetValue(KEY_MAX_TIME_CONTINUE).LongValue;
		}

		public bool checkEasterEggEventEnabled()
		{
			return FirebaseRemoteConfig.GetValue(KEY_ENABLE_EVENT_EASTER_EGG).BooleanValue;
		}
	}
}
