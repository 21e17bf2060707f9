/*
 * Turns dragging of a handle into seeking along a circular progress ring. Each drag point is
 * converted through the songbook camera into the parent's local space, and the handle is moved
 * onto a circle around the parent's origin. The resulting angle is reported to the SeekEvent
 * callback as a 0–1 fraction with phases "began", "seeked" and "ended". initialize must run before
 * any drag, because it sets the radius, callback and camera.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PreviewProgressDirector : MonoBehaviour,  IBeginDragHandler, IDragHandler, IEndDragHandler {
    private float radius;
    internal SeekEvent onSeek;
    private Camera songbookCamera;


    public void OnBeginDrag(PointerEventData eventData) {
        if (onSeek != null) {
            onSeek("began", 0);
        }
    }

    public void OnDrag(PointerEventData eventData) {
        var worldSpacePosition = songbookCamera.ScreenToWorldPoint(eventData.position);

        var localSpacePosition = transform.parent.InverseTransformPoint(worldSpacePosition);
        // Atan2 yields degrees in (-180, 180], measured counterclockwise from the parent's +x
        // axis.
        var arc = Mathf.Atan2(localSpacePosition.y, localSpacePosition.x) * Mathf.Rad2Deg;
        setPositionByAngle(arc);

        if (onSeek != null) {
            // Adding 270 makes the top of the circle 0, so the fraction grows counterclockwise:
            // top (90) gives 0, left (180) gives 450 % 360 = 90, so 0.25, bottom (-90) gives 0.5,
            // and right (0) gives 0.75. The sum is never below 90, so % never sees a negative.
            var percent = ((arc + 270f) % 360) / 360f;
            onSeek("seeked", percent);
        }
    }

    public void OnEndDrag(PointerEventData eventData) {
        var worldSpacePosition = songbookCamera.ScreenToWorldPoint(eventData.position);

        var localSpacePosition = transform.parent.InverseTransformPoint(worldSpacePosition);
        var arc = Mathf.Atan2(localSpacePosition.y, localSpacePosition.x) * Mathf.Rad2Deg;
        setPositionByAngle(arc);
        if (onSeek != null) {
            var percent = ((arc + 270f) % 360) / 360f;
            print("OnEndDrag: percent = " + percent);

            onSeek("ended", percent);
        }
    }

    internal void initialize(SeekEvent onSeek) {
        // The radius comes from the handle's starting local y, so the handle must start directly
        // above or below the parent's center.
        radius = Mathf.Abs(transform.localPosition.y);
        this.onSeek = onSeek;

        songbookCamera = GameObject.Find("Songbook Camera").GetComponent<Camera>();
    }

	/// <summary>
	/// Places the handle on the circle of the stored radius at the given angle in degrees. For
	/// example, 90 puts it at (0, radius).
	/// </summary>
	internal void setPositionByAngle(float angle) {
		transform.localPosition = new Vector3(radius * Mathf.Cos(angle * Mathf.Deg2Rad), radius * Mathf.Sin(angle * Mathf.Deg2Rad), 0);
	}

	internal delegate void SeekEvent(string phase, float percent);
}
