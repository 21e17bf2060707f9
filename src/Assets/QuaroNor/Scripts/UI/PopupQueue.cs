using System.Collections.Generic;
using UnityEngine.Events;

public class PopupQueue {
    private static List<Popup> popups = new List<Popup>();

    public static void enqueue(Popup popup) {
        popups.Insert(0, popup);
        if (popups.Count == 1) {
            popup.show(() => onPopupDismiss());
        }
    }

    private static void onPopupDismiss() {
        popups.RemoveAt(popups.Count - 1);
        if (popups.Count > 0) {
            popups[popups.Count - 1].show(() => onPopupDismiss());
        }
    }

    public static void clear() {
        popups.Clear();
    }
}
