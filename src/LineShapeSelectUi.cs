/*
 * Writes a line's thickness into the panel's input field with at most two decimals and a dot, so
 * 1.234 shows as 1.23.
 */
using System.Globalization;
using TMPro;
using UnityEngine;

public class LineShapeSelectUi : SelectUiBase
{
    [SerializeField] private TMP_InputField thicknessInputField;

    public void SetInputFieldValue(float thickness)
    {
        thicknessInputField.text = thickness.ToString("0.##", CultureInfo.InvariantCulture);
    }
}
