/*
 * Builds a Bounds centred on the transform each time it is read, and draws it as a wire gizmo in
 * the editor.
 */
using GALRANIA.Utils;
using UnityEngine;

public class BoundsObject : MonoBehaviour
{
    public Vector3 extents;
    public Bounds bounds
    {
        get
        {
            // The extents field is passed as the Bounds size, so it holds the full size, not half.
            return new Bounds(transform.position, extents);
        }
    }

    public void RotateBounds(RotateAngle angle)
    {
        // Rotated bounds report half-size extents, so doubling stores a full size back into the
        // field.
        this.extents = bounds.RotateBounds(angle).extents * 2f;
    }

    void OnDrawGizmos()
    {
        Gizmos.DrawWireCube(bounds.center, bounds.size);
    }
}
