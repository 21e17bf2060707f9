/*
 * Spawns prefab copies as drifting, randomly tinted specks while enabled, and destroys each one
 * after it shrinks.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class StarlightEmitter : MonoBehaviour {
	public GameObject prefab;
	public Color color1;
	public Color color2;

	public int rateOverTime=10;

	private void OnEnable() {
		StartCoroutine (doEmit ());
	}
	private void OnDisable() {
		// Stops the loop and any pending spawns. Specks that already exist keep their tweens and
		// still destroy themselves.
		StopAllCoroutines ();
	}

	private IEnumerator doEmit()
	{
		while (true) {
			// Each second queues rateOverTime specks, each delayed by 0 to 1 s, which spreads the
			// spawns across the second.
			for (var i = 0; i < rateOverTime; i ++) {
				StartCoroutine (createSeed ());
			}
			yield return new WaitForSeconds (1f);
		}
	}

	private IEnumerator createSeed()
	{
		yield return new WaitForSeconds(Random.Range(0f, 1f));

		GameObject seed = Instantiate (prefab, transform, false);
		Image img = seed.GetComponentInChildren<Image> ();
		Color color = Color.Lerp (color1, color2, Random.Range(0f, 1f));
		color.a = Random.Range (0.3f, 1f);
		img.color = color;
		img.transform.localScale = Vector3.one * Random.Range (0.2f, 1f);
		seed.transform.eulerAngles = Vector3.forward * Random.Range (-180f, 180f);
		float time = Random.Range (4f, 6f);
		img.transform.DOLocalMoveX (Random.Range (80, 120), time).SetEase (Ease.Linear);
		// The shrink starts 0.2 to 1 s before the move ends and lasts 1 s. With time 5 and an
		// offset of 0.5, the speck is destroyed 5.5 s after it spawns.
		img.transform.DOScale (0.01f, 1f).SetDelay (time - Random.Range(0.2f, 1f)).OnComplete (delegate() {
			Destroy (seed);
		});
	}
}
