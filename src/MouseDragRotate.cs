/*
 * Rotates this object while the mouse drags over its collider and reports each resulting world
 * rotation.
 */
using System;
using UnityEngine;

public class MouseDragRotate : MonoBehaviour
{
    public float rotationSpeed = 1f;
    public Action<Quaternion> OnMouseEvent;
    void OnMouseDrag()
    {
        // The axis deltas are scaled by rotationSpeed, so a speed of 2 doubles each frame's turn.
        float rotationX = Input.GetAxis("Mouse X") * rotationSpeed;
        float rotationY = Input.GetAxis("Mouse Y") * rotationSpeed;

        // Performing the rotation
        transform.Rotate(Vector3.down, rotationX);
        transform.Rotate(Vector3.right, rotationY);

        if (OnMouseEvent != null)
        {
            OnMouseEvent(transform.rotation);
        }
    }
}
