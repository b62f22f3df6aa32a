/*
 * A placed shape that shows or hides its selection frame and takes its colour through the first
 * Graphic component on its object.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShapeDP : MonoBehaviour
{
    public ShapeType shapeType;
    [SerializeField] private GameObject selectionFrame;

    public void SetSelectedState(bool isSelected)
    {
        selectionFrame.SetActive(isSelected);
    }

    public void SetColor(Color color)
    {
        GetComponent<Graphic>().color = color;
    }
}
