/*
 * Drags a UI object with the mouse. A left press inside the object's rect starts a drag, but not
 * when it also lands in an active exception rect. The object then follows the cursor at the offset
 * it was grabbed with. The drag ends when the button is released or when moving is turned off.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lets the user drag the object with the mouse, except from inside the exception rects.
/// </summary>
public class MovableObjectScript : MonoBehaviour
{
    public List<RectTransform> exceptionRects = new List<RectTransform>();

    private bool _canMove = true;
    private bool _isDragging;
    private Vector3 _offset;

    public void SetCanMove(bool canMove)
    {
        _canMove = canMove;
    }

    /// <summary>
    /// Ends any drag in progress; a later press can still start a new drag unless SetCanMove(false)
    /// was called.
    /// </summary>
    public void DisableObjectMovement()
    {
        _isDragging = false;
    }

    private void Update()
    {
        Vector3 mouse = Input.mousePosition;
        // Points are tested with a null camera, which suits an overlay canvas; exception rects
        // that are null or inactive in the hierarchy never block a press.
        if (Input.GetMouseButtonDown(0) && _canMove
            && RectTransformUtility.RectangleContainsScreenPoint((RectTransform)transform, mouse, null)
            && !exceptionRects.Exists(r => r != null && r.gameObject.activeInHierarchy && RectTransformUtility.RectangleContainsScreenPoint(r, mouse, null)))
        {
            _isDragging = true;
            // Keeping the grab offset stops the object jumping to the cursor; position (100,100)
            // grabbed at (120,90) stores (-20,10).
            _offset = transform.position - mouse;
        }

        if (!_isDragging)
        {
            return;
        }

        if (_canMove && Input.GetMouseButton(0))
        {
            transform.position = mouse + _offset;
        }
        else
        {
            // Releasing the button, or SetCanMove(false) mid-drag, ends the drag; only a new press
            // inside the rect starts another.
            _isDragging = false;
        }
    }
}
