/*
 * A popup whose showing is done by a delegate, which delegateShow supplies.
 */
using UnityEngine.Events;

public class DelegatePopup : Popup {
    public delegate void DLG_Show(UnityAction onDismiss);
    public DLG_Show doShow;
	public void show(UnityAction onDismiss)
    {
        // Throws if delegateShow was never called.
        doShow(onDismiss);
    }
    public DelegatePopup delegateShow(DLG_Show doShow)
    {
        this.doShow = doShow;
        return this; 
    }
}
