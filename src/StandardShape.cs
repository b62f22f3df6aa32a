using UnityEngine;

/// <summary>
/// Rectangle, circle or pool: its width and length are the rect's size.
/// </summary>
public class StandardShape : ShapeDP
{
    [SerializeField] private bool textEnabled;

    public float GetWidth()
    {
        return ((RectTransform)transform).sizeDelta.x;
    }

    public float GetLength()
    {
        return ((RectTransform)transform).sizeDelta.y;
    }

    public bool IsTextEnabled()
    {
        return textEnabled;
    }
}
