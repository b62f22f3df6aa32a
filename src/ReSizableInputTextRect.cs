/*
 * A shape whose text is read back from its TextMeshPro input field exactly as typed.
 */
using TMPro;
using UnityEngine;

public class ReSizableInputTextRect : ShapeDP
{
    [SerializeField] private TMP_InputField inputField;

    public string GetText()
    {
        return inputField.text;
    }
}
