using UnityEngine;

namespace OneShot.Mode2d
{
    /// <summary>
    /// Adds, selects, recolours and deletes the shapes of a DP page.
    /// </summary>
    public abstract class DpShapeSpawner : MonoBehaviour
    {
        public abstract ShapeDP GetSelectedShape();
        public abstract void SpawnShape(ShapeType shapeType, Color shapeColor);
        public abstract void UnSelectShapeUi();
        public abstract void WaitFrameToSelectShape(ShapeType shapeType, ShapeDP shapeDP, bool addShapeProperties = false);
        public abstract void DeleteSelectedShape();
        public abstract void UpdatePointDeVueUiData(string text);
        public abstract void ChangeShapeColor(Color color);
    }
}
