/*
 * Holds serialized attacker details that are passed to receivers, and lets a unit damage a
 * receiver only when the receiver is within range of an attack point.
 */
using UnityEngine;

[System.Serializable]
public class AttackerData  {
    [SerializeField] private string _attackerName;
    public string attackerName{get{return _attackerName;}}
    [SerializeField] private bool _hasDeathScreen;
    public bool hasDeathScreen {
        get {return _hasDeathScreen;}
    }

    [SerializeField] private DeathScreen _deathScreen;
    public DeathScreen deathScreen {
        get{return _deathScreen;}
    }
}

public class AttackingUnit : MonoBehaviour
{
    [SerializeField] private AttackerData _attackerData;
    [SerializeField] private float _attackDamage;
    [SerializeField] private float _attackRange;

    public void AttackTarget(Transform attackPoint, IDamageReceiver damageReceiver)
    {
        // The range check is inclusive: with _attackRange 2, a receiver exactly 2 units from
        // attackPoint is still hit.
        if (Vector3.Distance(attackPoint.position, damageReceiver.receiverTransform.position) <= _attackRange)
        {
            damageReceiver.Attack(_attackDamage, _attackerData);
        }
    }
}
