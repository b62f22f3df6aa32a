/*
 * Writes a circle's diameter into the panel's input field with at most two decimals and a dot, so
 * 1.234 shows as 1.23.
 */
using System.Globalization;
using TMPro;
using UnityEngine;

public class CircleShapeSelectUi : SelectUiBase
{
    [SerializeField] private TMP_InputField diameterInputField;

    public void SetDiameterInputFieldValue(float diameter)
    {
        diameterInputField.text = diameter.ToString("0.##", CultureInfo.InvariantCulture);
    }
}
