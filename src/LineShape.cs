using UnityEngine;

/// <summary>
/// Line or measure arrow: its thickness is the rect's height.
/// </summary>
public class LineShape : ShapeDP
{
    [SerializeField] private bool lineCompleted = true;

    public bool IsLineCompleted()
    {
        return lineCompleted;
    }

    public float GetLineThickness()
    {
        return ((RectTransform)transform).sizeDelta.y;
    }
}
