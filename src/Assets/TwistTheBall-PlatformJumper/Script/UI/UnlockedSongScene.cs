/*
 * A dialog that lists the songs Songbook reports as newly unlocked and starts a preview of the
 * first one. It sizes its background to fit the rows, capped at 1200. On close it runs the
 * caller's callback and clears PopupQueue, or else runs onDismiss. Removal unloads the
 * NewSongUnlocked scene.
 */
using QuaroNor;
using QuaroNor.UI;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using UnityEngine.SceneManagement;
using DG.Tweening;

namespace QuaroNor.UI
{
public class UnlockedSongScene : Dialog {

    public Transform listview;

    public GameObject prefabSongHolder;

    internal Action onDismiss;

    float dialogHeight;

    float maxDialogHeight = 1200;

    protected override void Start()
    {
        base.Start();
        List<SongData> unlockedSongs = GameObject.FindObjectOfType<Songbook>().getNewUnlockedSongs();
        for(int i = 0; i < unlockedSongs.Count; i++)
        {
            // Rows go under the list view's first child; passing false keeps the prefab's local
            // position and scale.
            GameObject songHolder = Instantiate(prefabSongHolder, listview.GetChild(0), false);
            songHolder.GetComponentInChildren<UnlockedSongHolder>().setSongData(unlockedSongs[i]);
            if (i == 0)
            {
                songHolder.GetComponentInChildren<UnlockedSongHolder>().OnClickButtonPreview();
            }
        }

        // The base height comes from the dialog's first child, and each song beyond the first adds
        // one row height. With a base of 800, rows of 200 and 4 songs, the total is 1400, which is
        // capped to 1200.
        dialogHeight = transform.GetChild(0).GetComponent<RectTransform>().sizeDelta.y;
        dialogHeight += (unlockedSongs.Count - 1) * prefabSongHolder.GetComponent<RectTransform>().sizeDelta.y;

        setBackgroundHeight(Mathf.Min(dialogHeight, maxDialogHeight));
    }

    public override void closeDialog(Action onComplete)
    {
        base.closeDialog(() =>
        {
            if(onComplete != null)
            {
                // PopupQueue is cleared only when an explicit callback is given, and onDismiss
                // runs only when there is none.
                onComplete();
                PopupQueue.clear();
            } else if(onDismiss != null)
            {
                onDismiss();
            }
        });
    }

    protected override void removeSelf()
    {
        // Unloading the additive scene takes the place of the base removal.
        SceneManager.UnloadSceneAsync("TwistTheBall-PlatformJumper/Scene/NewSongUnlocked");
    }
}
}
