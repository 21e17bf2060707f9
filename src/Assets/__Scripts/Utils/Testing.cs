/*
 * A debug MonoBehaviour whose inspector toggles run on start: it wipes PlayerPrefs, signs out the
 * current user, or sends a signup with fixed sample fields through ParseClient.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Lean;
using QuaroNor;
using UnityEngine.SceneManagement;
using System;
using DG.Tweening;

[System.Serializable]
public class Testing: MonoBehaviour
{
    public bool clearData;
    public bool signOut = false;
    public bool signUp = false;

    IEnumerator Start()
    {
        if (clearData)
        {
            PlayerPrefs.DeleteAll();
        }
        // The 0.2 s wait lets User.main and other startup objects initialise before sign-out or
        // signup use them.
        yield return new WaitForSeconds(0.2f);
        if (signOut)
        {
            if (User.main.isSignedIn())
            {
                User.main.onSignOut();
            }
        }
        if (signUp)
        {
            testParse();
        }
    }

    private void testParse()
    {
        Dictionary<string, string> options = new Dictionary<string, string>
        {
            {"displayName", "Jane Sample"},
            {"providerId", "Google"},
            {"providerUid", "100000000000000000001"},
            {"email", "tester@mail.example"}
        };
        // The result code from the signup call is ignored.
        ParseClient.signup(options, (int code) =>
        {
        });
    }

    static ParseClient.Callback staticCB;


}
