/*
 * Something that can be shown and reports its dismissal through onDismiss.
 */
using UnityEngine.Events;

public interface Popup {
    void show(UnityAction onDismiss);
}
