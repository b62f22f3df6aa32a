using UnityEngine;

namespace OneShot.UI
{
    /// <summary>Marks the side window's buttons; a click on one keeps the selection.</summary>
    public class UiButton : MonoBehaviour { }
}
