/*
 * Shows a point of view value, given as ready-made text, in the panel's label.
 */
using TMPro;
using UnityEngine;

public class PointOfViewSelectUI : SelectUiBase
{
    [SerializeField] private TMP_Text valueText;

    public void SetText(string text)
    {
        valueText.text = text;
    }
}
