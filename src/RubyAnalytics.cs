/*
 * Sends each game event to several analytics services at once: Unity Analytics, Facebook,
 * Firebase, Google Analytics, Tapstream and Fabric Answers, while purchases go to AppsFlyer. init
 * must run before any logEvent call, since it looks up the Google Analytics component that
 * logEvent uses and sets the total_stars user property from User.main. The narrower helpers all
 * funnel into the seven-argument logEvent, passing null for each key/value pair they leave out and
 * 0 for the number.
 */
using UnityEngine;
using Facebook.Unity;
using System.Collections.Generic;
using UnityEngine.Analytics;

using Firebase.Analytics;
using System;
using UnityEngine.UI;
using Lean.Localization;
using QuaroNor;


public class RubyAnalytics {

	public const string ACTION_HOME = "home";
	public const string ACTION_CONTINUE = "continue";
	public const string ACTION_RESTART = "restart";
	public const string ACTION_SHARE = "share";

	/// <summary>
	/// Found in the scene by init and null until then.
	/// </summary>
	private static GoogleAnalyticsV3 ga;

	public RubyAnalytics()
	{

	}


	public static void init()
	{
		Debug.Log("RubyAnalytics.init");

		AppsFlyer.setIsDebug(true);
		AppsFlyer.setAppID(Constant.ANDROID_APP_ID);
		AppsFlyer.init("YOUR_APPSFLYER_DEV_KEY");

		Debug.Log("RubyAnalytics AppsFlyer.init");
		ga = GameObject.FindObjectOfType<GoogleAnalyticsV3>();

        setUserProperty("total_stars",User.main.stars+"");

    }

     public static void setUserProperty(string name,string property)
    {
        FirebaseAnalytics.SetUserProperty(name, property);
    }

    public static void logCurrentScene(string sceneName, string sceneClass)
    {
		FirebaseAnalytics.SetCurrentScreen(sceneName, sceneClass);
    }

 	/// <summary>
 	/// Sends an AppsFlyer af_purchase event; price and quantity are passed as strings, unchanged.
 	/// </summary>
 	public static void logInAppEvent(string price,string quantity,string currency)
	{
	    var afParameters = new Dictionary<string, string>();
        afParameters.Add("af_currency", currency);
        afParameters.Add("af_revenue", price);
        afParameters.Add("af_quantity", quantity); 
        AppsFlyer.trackRichEvent("af_purchase", afParameters);
	}

	/// <summary>
	/// Files the action under the fixed key "action": ("rate_popup", "later") yields the pair
	/// action=later.
	/// </summary>
	public static void logEventAction(string category,string action)
	{
		logEventAction(category, "action", action);
	}

	public static void logEventCount(string category)
	{
		logEvent(category, null,null,null,null,null,0);
	}

	public static void logEventAction(string category,string keyAction,string valueAction)
	{
		logEvent(category,keyAction,valueAction,null,null,null,0);
	}

	public static void logEventValue(string category,string keyNumber,long number)
	{
		logEvent(category,null,null,null,null,keyNumber,number);
	}

	public static void logEventActionLabel(string category,string keyAction,string valueAction,string keyLabel,string valueLabel)
	{
		logEvent(category,keyAction,valueAction,keyLabel,valueLabel,null,0);
	}

	public static void logEventActionValue(string category,string keyAction,string valueAction,string keyNumber,long valueNumber)
	{
		logEvent(category,keyAction,valueAction,null,null,keyNumber,valueNumber);
	}


	public static void logEvent(string category,string keyAction,string valueAction,string keyLabel,string valueLabel,string keyNumber,long valueNumber)
	{
		// A null category drops the event without sending anything to any service.
		if(category == null)
		{
			return;
		}


		// Spaces become underscores, so "rate popup" is sent as "rate_popup".
		category = category.Replace(' ', '_');
		var parameters = new Dictionary<string, object>();
		var stringParameters = new Dictionary<string, string>();
		EventHitBuilder eb = new EventHitBuilder ()
		.SetEventCategory(category);

        List<Parameter> fireparameters = new List<Parameter>();

		Tapstream.Event tapstreamEvent = new Tapstream.Event (category, false);
		Debug.Log("logEvent:"+category);
		// A pair is included only when its key is non-null, and then in every builder at once; a
		// key repeated across pairs would make Dictionary.Add throw.
		if(keyAction != null)
		{
			parameters.Add(keyAction, valueAction);
			stringParameters.Add(keyAction, valueAction);
			eb.SetEventAction(valueAction);
            fireparameters.Add(new Parameter(keyAction, valueAction));

			tapstreamEvent.AddPair(keyAction,valueAction);
		}
		if(keyLabel != null)
		{
			parameters.Add(keyLabel, valueLabel);
			stringParameters.Add(keyLabel, valueLabel);
			eb.SetEventLabel(valueLabel);
            fireparameters.Add(new Parameter(keyLabel, valueLabel));

			tapstreamEvent.AddPair(keyLabel,valueLabel);
		}
		if(keyNumber != null)
		{
			parameters.Add(keyNumber, valueNumber);
			stringParameters.Add(keyNumber, valueNumber + "");
            fireparameters.Add(new Parameter(keyNumber, valueNumber));

			tapstreamEvent.AddPair(keyNumber,valueNumber);
		}
		// The number is set on the Google Analytics hit and passed to Facebook even without a
		// keyNumber, so helpers that take no number send 0.
		eb.SetEventValue (valueNumber);


		Analytics.CustomEvent(category, parameters);
		FB.LogAppEvent (category,(float)valueNumber,parameters);
        FirebaseAnalytics.LogEvent(category,fireparameters.ToArray());
		
	    ga.LogEvent(eb);
	    Tapstream.FireEvent(tapstreamEvent);
	    Fabric.Answers.Answers.LogCustom(category,parameters);
	}


}
