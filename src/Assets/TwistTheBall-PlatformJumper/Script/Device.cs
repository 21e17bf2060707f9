/*
 * Derives, from the screen's aspect ratio relative to a 1080x1920 portrait reference, static scale
 * factors and reference-sized dimensions that match either the width or the height. The static
 * fields stay zero until initialize runs.
 */
using UnityEngine;

public class Device : MonoBehaviour {

    public const float refWidth = 1080f;
    public const float refHeight = 1920f;

    public static float scaleWidth;
    public static float scaleHeight;

    public static float expandedWidth;
    public static float expandedHeight;

    public static float matchedWidthWidth;
    public static float matchedWidthHeight;

    public static float matchedHeightWidth;
    public static float matchedHeightHeight;

    public static void initialize()
    {
        // The screen aspect divided by the reference aspect; a 1080x2160 screen gives 0.5 / 0.5625
        // ≈ 0.889.
        scaleWidth = ((float)Screen.width) / ((float)Screen.height) / (refWidth / refHeight);
        // This is always the reciprocal of scaleWidth; the same 1080x2160 screen gives 2 / 1.778 =
        // 1.125.
        scaleHeight = ((float)Screen.height) / ((float)Screen.width) / (refHeight / refWidth);

        expandedWidth = refWidth;
        expandedHeight = refHeight;

        // The reference size scaled by scaleWidth; for the example screen this is about 960 x
        // 1707.
        matchedWidthWidth = refWidth * scaleWidth;
        matchedWidthHeight = refHeight * scaleWidth;

        // The reference size scaled by scaleHeight; for the example screen this is 1215 x 2160.
        matchedHeightWidth = refWidth * scaleHeight;
        matchedHeightHeight = refHeight * scaleHeight;

        Debug.Log("screenWidth = " + Screen.width + ", screenHeight = " +Screen.height);
        Debug.Log("scaleWidth = " + scaleWidth + ", scaleHeight = " + scaleHeight);
        Debug.Log("expandedWidth = " + expandedWidth + ", expandedHeight = " + expandedHeight);
        Debug.Log("matchedWidthWidth = " + matchedWidthWidth + ", matchedWidthHeight = " + matchedWidthHeight);
        Debug.Log("matchedHeightWidth = " + matchedHeightWidth + ", matchedHeightHeight = " + matchedHeightHeight);
    }
}
