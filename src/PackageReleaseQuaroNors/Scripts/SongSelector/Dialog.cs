/*
 * Base for modal dialogs whose own Image is a fading backdrop and whose first child is the sliding
 * panel. Start shows the dialog. Back press and the close button both go through closeDialog,
 * which fades the backdrop out, slides the panel up, runs an optional callback and then calls the
 * subclass's removeSelf.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using QuaroNor;

[RequireComponent(typeof(Image))]
public abstract class Dialog : MonoBehaviour, BackPressListener{

    protected virtual void Start () {
        if (Device.matchedWidthWidth == 0) {
            Device.initialize();
        }
        showDialog();
    }

    protected virtual void showDialog() {
        TransformEffect.slideDown(new Transform[]{ transform.GetChild(0)});
        // From() makes the backdrop fade in from transparent to its current alpha over 0.3 s,
        // alongside the panel slide.
        transform.GetComponent<Image>().DOFade(0, .3f).From();
    }

    protected void setBackgroundHeight(float height) {
        var scaler = transform.GetChild(0).GetComponent<RectTransform>();
        // Only the height is tweened, over 0.2 s; the panel's current width is kept.
        scaler.DOSizeDelta(new Vector2(scaler.sizeDelta.x, height), .2f);
    }

    /// <summary>
    /// Registration follows the enabled state, so the listener is removed again whenever the dialog
    /// is disabled.
    /// </summary>
    void OnEnable() {
        BackPressHandler.addListener(this);
    }

    void OnDisable() {
        BackPressHandler.removeListener(this);
    }

    public virtual bool onBackPress() {
        SoundManager.playDefaultSoundOnClick();
        closeDialog();
        return true;
    }

    public virtual void onClickButtonClose() {
        SoundManager.playDefaultSoundOnClick();
        closeDialog();
    }

    public void closeDialog() {
        closeDialog(null);
    }

    public virtual void closeDialog(System.Action onComplete) {
        transform.GetComponent<Image>().DOFade(0, .3f);
        var seq = TransformEffect.slideUp(new Transform[] { transform.GetChild(0) });
        // The caller's callback runs first, after the slide-up sequence ends, and removeSelf comes
        // last.
        seq.OnComplete(() => {
            if (onComplete != null) {
                onComplete();
            }
            removeSelf();
        });
    }

    protected abstract void removeSelf();
}
