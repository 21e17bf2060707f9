/*
 * Cuts the attached Text to at most numChars characters when enabled or via updateAllObjects, then
 * forces a layout rebuild when a HorizontalLayoutGroup sits above it.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

[RequireComponent(typeof(Text))]
public class TextShrinkDirector : MonoBehaviour
{
    public int numChars;

    public static void updateAllObjects()
    {
        foreach (var item in FindObjectsOfType<TextShrinkDirector>())
        {
            item.shrink();
        }
    }

    void OnEnable()
    {
        shrink();
    }

    public void shrink()
    {
        string _text = GetComponent<Text>().text;
       // Math.Min keeps shorter strings whole: numChars 5 gives "Hello" from "Hello world" but
       // leaves "Hi" as it is.
       GetComponent<Text>().text = _text.Substring(0, Math.Min(numChars, _text.Length));
        try
        {
            if (GetComponentInParent<HorizontalLayoutGroup>() != null)
            {
                LayoutRebuilder.ForceRebuildLayoutImmediate(GetComponentInParent<RectTransform>());
            }

        }
        catch (Exception e)
        {

        }
    }
}
