/*
 * Runs a brief countdown overlay. initialize hides the CanvasGroup, starts the countdown coroutine
 * and tweens the object down and larger over five seconds, while fadeIn reveals it. Each second
 * the number drops; at zero the "now" text replaces the count unless showCheeringText ran, then
 * the object fades out and is destroyed. Static helpers keep a launched flag in PlayerPrefs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class TutorialController : MonoBehaviour
{
    public Text number;
    public GameObject coundDownGroup;
    public GameObject textNow;
    public Text title;
    public Text textIn;
    public Text textSecond;
    bool showCheering = false;
    public GameObject line;
    int remainingSeconds = 3;

    public void initialize()
    {
        this.GetComponent<CanvasGroup>().alpha = 0;
        StartCoroutine(countDown());
        this.transform.DOLocalMove(new Vector3(90f, -700f), 5f, false).SetEase(Ease.InQuad); 
        this.transform.DOScale(1.6f, 5f).SetEase(Ease.InQuad);
    }

    public void fadeIn()
    {
        this.GetComponent<CanvasGroup>().DOFade(1, 0.2f);
    }


    IEnumerator countDown()
    {
        while (remainingSeconds > 0)
        {
            yield return new WaitForSeconds(1f);
            // Pre-decrement from 3 shows 2, 1, then 0, one second apart.
            number.text = (--remainingSeconds).ToString();
        }
        if (!showCheering)
        {
            coundDownGroup.SetActive(false);
            textNow.SetActive(true);
        }
        yield return new WaitForSeconds(0.5f);
        fadeOutNDestroy();
    }

    public void fadeOutNDestroy()
    {
        this.GetComponent<CanvasGroup>().DOFade(0, 0.5f).OnComplete(() =>
        {
            Destroy(this.gameObject);
        });
    }

    public static bool launchedTutorial()
    {
        // The flag counts as set only when the stored int is exactly 1; a missing key reads as 0,
        // so it is false.
        return (PlayerPrefs.GetInt("launched_tutorial", 0) == 1);
    }

    public static void setLaunchedTutorial(bool isLaunched = true)
    {
        PlayerPrefs.SetInt("launched_tutorial", isLaunched ? 1 : 0);
        PlayerPrefs.Save();
    }

    public void showCheeringText()
    {
        // Setting this before the loop ends keeps the cheering texts up instead of switching to
        // the "now" text.
        showCheering = true;
        title.text = "WELL DONE";
        textIn.text = " KEEP GOING";
        number.gameObject.SetActive(false);
        textSecond.gameObject.SetActive(false);
        line.SetActive(false);
    }
}
