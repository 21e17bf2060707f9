/*
 * Shows popups one at a time from a shared static list. New popups are inserted at the front, and
 * the one at the end is the one on screen; its dismiss callback removes it and shows the next.
 */
using System.Collections.Generic;
using UnityEngine.Events;

public class PopupQueue {
    private static List<Popup> popups = new List<Popup>();

    public static void enqueue(Popup popup) {
        popups.Insert(0, popup);
        if (popups.Count == 1) {
            popup.show(() => onPopupDismiss(popup));
        }
    }

    private static void onPopupDismiss(Popup popup) {
        // A dismiss from a popup that is no longer last, for example after clear, is ignored.
        if (popups.Count == 0 || popups[popups.Count - 1] != popup) {
            return;
        }
        popups.RemoveAt(popups.Count - 1);
        if (popups.Count > 0) {
            Popup next = popups[popups.Count - 1];
            next.show(() => onPopupDismiss(next));
        }
    }

    public static void clear() {
        popups.Clear();
    }
}
