/*
 * Applies a saved point of view by turning the object about the z axis by its angle, read as
 * degrees.
 */
using UnityEngine;

public class PointOfViewObject : MonoBehaviour
{
    public void SetSavedData(DataContainer.PointOfViewData data)
    {
        transform.rotation = Quaternion.Euler(0, 0, data.angle);
    }
}
