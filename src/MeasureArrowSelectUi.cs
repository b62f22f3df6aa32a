/*
 * Shows a measure arrow's length, already formatted as text, in the panel's label.
 */
using TMPro;
using UnityEngine;

public class MeasureArrowSelectUi : SelectUiBase
{
    [SerializeField] private TMP_Text lengthText;

    public void SetText(string text)
    {
        lengthText.text = text;
    }
}
