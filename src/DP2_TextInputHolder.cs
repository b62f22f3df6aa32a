/*
 * Puts the given string, unchanged, into a shape panel's text input field.
 */
using TMPro;
using UnityEngine;

public class DP2_TextInputHolder : SelectUiBase
{
    [SerializeField] private TMP_InputField inputField;

    public void SetInputFieldValue(string text)
    {
        inputField.text = text;
    }
}
