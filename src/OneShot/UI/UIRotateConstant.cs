/*
 * Spins the assigned RectTransform continuously around its Z axis, advancing once per frame.
 */
using UnityEngine;

namespace OneShot.UI
{
    public class UIRotateConstant : MonoBehaviour
    {
        [SerializeField] private RectTransform rectTransform;
        [SerializeField] private float speed = 10;

        private void Update()
        {
            // Scaling by deltaTime makes speed degrees per second, so 10 completes a full turn in
            // 36 seconds.
            rectTransform.rotation *= Quaternion.Euler(0, 0, speed * Time.deltaTime);
        }
    }
}
