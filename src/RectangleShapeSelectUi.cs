/*
 * Fills the rectangle panel with a shape's width and length, each with at most two decimals and a
 * dot, and sets whether its text is shown.
 */
using System.Globalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RectangleShapeSelectUi : SelectUiBase
{
    [SerializeField] private TMP_InputField widthInputField;
    [SerializeField] private TMP_InputField lengthInputField;
    [SerializeField] private Toggle textToggle;

    public void SetWidthLengthValue(float width, float length, bool isTextEnabled)
    {
        widthInputField.text = width.ToString("0.##", CultureInfo.InvariantCulture);
        lengthInputField.text = length.ToString("0.##", CultureInfo.InvariantCulture);
        // Setting isOn fires the toggle's value-changed listeners whenever the value actually
        // changes.
        textToggle.isOn = isTextEnabled;
    }
}
