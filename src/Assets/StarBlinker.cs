/*
 * Pulses the object's scale forever: Start picks random low and high scales and a tween time once,
 * then zoomIn and zoomOut call each other on completion, each after a new random 2 to 5 s delay.
 */
using DG.Tweening;
using UnityEngine;

public class StarBlinker : MonoBehaviour {
    private float maxScale;
    private float minScale;
    private float duration;

    void Start() {
        minScale = Random.Range(0.3f, 0.6f);
        maxScale = Random.Range(0.8f, 1.1f);
        duration = Random.Range(2f, 3f);
        zoomIn();
    }

    private void zoomIn() {
        transform.DOScale(maxScale, duration).SetDelay(Random.Range(2f, 5f)).OnComplete(zoomOut);
    }

    private void zoomOut() {
        transform.DOScale(minScale, duration).SetDelay(Random.Range(2f, 5f)).OnComplete(zoomIn);
    }
}
