/*
 * Component with empty Start and Update; AttackableTarget looks it up by type.
 */
using UnityEngine;

public class DamageOnCollision : MonoBehaviour
{
    private void Start()
    {
        
    }
    
    private void Update()
    {
        
    }
}
