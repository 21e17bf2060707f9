/*
 * Moves this element left by deltaX every frame, starting two seconds after Start, once its width
 * and start position have been recorded.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class RunningText : MonoBehaviour {
	
	public float deltaX;

	public float parentWidth = 1080f;

	private bool running = false;
	private float contentWidth;

	private float initialPosX;

	private IEnumerator Start () {
		yield return new WaitForSeconds(2);

		contentWidth = GetComponent<RectTransform>().sizeDelta.x;

		initialPosX = transform.localPosition.x;

		running = true;
	}

	void Update () {
		if(running)
		{
			transform.localPosition += Vector3.left*deltaX;
			// For example, with a start x of 0 and a width of 500, it jumps to 1080 once x drops
			// below -500.
			if (transform.localPosition.x < initialPosX - contentWidth)
			{
				transform.localPosition = new Vector3(initialPosX+parentWidth, transform.localPosition.y, transform.localPosition.z);
			}
		}
	}
}
