/*
 * Fires the dp0 button's click listeners directly, as though the button had been pressed.
 */
using UnityEngine;
using UnityEngine.UI;

public class Mode2D_mapCanvas : MonoBehaviour
{
    [SerializeField] private Button dp0Button;

    public void InvokeDp0Button()
    {
        dp0Button.onClick.Invoke();
    }
}
