using OneShot.Mode2d;
using UnityEngine;

/// <summary>
/// The page area the shapes are placed in.
/// </summary>
public class PdfInnerRect : MonoBehaviour
{
    public Transform pointOfViewSpawnParent;
    [SerializeField] private ShapeDP[] shapePrefabs;
    [SerializeField] private DpShapeSpawner shapeSpawner;

    public RectTransform RectTransform => (RectTransform)transform;

    /// <summary>
    /// addShapeProperties marks a user's placement: the new shape is then selected with the panel's colour.
    /// </summary>
    public ShapeDP SpawnShape(ShapeType shapeType, Color color, Vector3 viewportPoint, bool addShapeProperties)
    {
        ShapeDP prefab = System.Array.Find(shapePrefabs, x => x.shapeType == shapeType);
        ShapeDP shape = Instantiate(prefab, shapeType == ShapeType.PointOfView ? pointOfViewSpawnParent : transform);
        shape.gameObject.SetActive(true);
        shape.transform.position = new Vector3(viewportPoint.x * Screen.width, viewportPoint.y * Screen.height);
        shape.SetColor(color);
        if (addShapeProperties)
        {
            shapeSpawner.WaitFrameToSelectShape(shapeType, shape, true);
        }
        return shape;
    }
}
