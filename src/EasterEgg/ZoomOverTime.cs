/*
 * Sets the scale to scaleFrom, then tweens it linearly to scaleTo over time seconds and back,
 * without end.
 */
using UnityEngine;
using DG.Tweening;

public class ZoomOverTime : MonoBehaviour {
	public float scaleFrom = 0.5f;
	public float scaleTo = 1f;
	public float time = 3f;
	// Use this for initialization
	void Start () {
		transform.localScale = Vector3.one*scaleFrom;
		transform.DOScale (scaleTo, time).SetEase (Ease.Linear).SetLoops (-1, LoopType.Yoyo);
	}
}
