/*
 * Base for objects that can be detected. On Awake it caches the IDamageReceiver found on the
 * assigned transform, which decides whether the object can be attacked; damageReceiverTransform
 * must be set.
 */
using UnityEngine;

namespace GALRANIA.AI.Stealth {
    public abstract class StealthEmitter : MonoBehaviour {
        public Transform damageReceiverTransform;
        IDamageReceiver _damageReceiver;

        public IDamageReceiver damageReceiver {
            get { return _damageReceiver; }
        }

        public bool canBeAttacked {
            get { return (damageReceiver != null); }
        }

        void Awake() {
            Initialize();
        }

        protected virtual void Initialize() {
            _damageReceiver = damageReceiverTransform.GetComponent<IDamageReceiver>();
        }
    }
}
