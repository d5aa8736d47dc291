/*
 * Looks up a DamageOnCollision on colliders entering its trigger when their layer value equals
 * damageLayers, and does nothing further with it.
 */
using UnityEngine;

public class AttackableTarget : MonoBehaviour
{
    public LayerMask damageLayers;
    
    private void OnTriggerEnter(Collider coll)
    {
        if (coll.gameObject.layer == damageLayers)
        {
            var dmg = coll.GetComponent<DamageOnCollision>();
        }
    }
}
