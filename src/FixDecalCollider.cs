/*
 * On enable, fetches the object's BoxCollider and overwrites its size and centre with the
 * serialized values. StoreColliderData copies the collider's current size and centre into those
 * fields.
 */
using UnityEngine;

public class FixDecalCollider : MonoBehaviour
{
    [SerializeField] private BoxCollider _colliderToFix;
    [SerializeField] private Vector3 _colliderSize;
    [SerializeField] private Vector3 _colliderCenter;

    private void StoreColliderData()
    {
        _colliderSize = _colliderToFix.size;
        _colliderCenter = _colliderToFix.center;
    }

    private void OnEnable()
    {
        // The serialized collider reference is replaced by the component lookup on every enable.
        _colliderToFix = GetComponent<BoxCollider>();
        _colliderToFix.size = _colliderSize;
        _colliderToFix.center = _colliderCenter;
    }
}
