/*
 * Pairs a damage receiver with its Transform. isValid is true only when neither reference is null,
 * and a destroyed Transform also compares as null.
 */
using UnityEngine;

namespace GALRANIA.AI {
  public class AttackableTarget {
    public IDamageReceiver damageReceiver;
    public Transform transform;

    public bool isValid { get { return damageReceiver != null && transform != null; } }

    public AttackableTarget(IDamageReceiver damageReceiver, Transform transform) {
      this.damageReceiver = damageReceiver;
      this.transform = transform;
    }
  }
}
