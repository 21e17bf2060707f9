/*
 * Keeps a static list of purchase observers and broadcasts purchase outcomes to them. Observers
 * register once, since duplicates are ignored, and stay until unregistered. Each notify call walks
 * the list in registration order, so an observer registered twice still hears each event once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

public class PurchaseListener
{
    private static List<PurchaseObserver> observers = new List<PurchaseObserver>();

    public static void register(PurchaseObserver observer)
    {
        if (observers.IndexOf(observer) < 0)
        {
            observers.Add(observer);
        }
    }

    public static void unregister(PurchaseObserver observer)
    {
        observers.Remove(observer);
    }

    public static void unregisterAll()
    {
        observers.Clear();
    }

    public static void notifyOnPurchaseSuccess(string productId)
    {
        foreach (PurchaseObserver observer in observers)
        {
            observer.onPurchaseSuccess(productId);
        }
    }

    public static void notifyOnPurchaseFailure(Product i, PurchaseFailureReason p)
    {
        foreach (var VARIABLE in observers)
        {
            VARIABLE.onPurchaseFailure(i,p);
        }
    }
}
