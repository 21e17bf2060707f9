/*
 * One segment of a progress bar, tinted full white when active, faint otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProgressBarPiece : MonoBehaviour
{
    public Color activeColor = Color.white;
    public Color inactiveColor = new Color(1f, 1f, 1f, 0.2f);

    public void setActiveState(bool isActive)
    {
        GetComponent<Image>().color = isActive ? activeColor : inactiveColor;
    }
}
