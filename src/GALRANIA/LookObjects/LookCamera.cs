/*
 * Base for anything that can observe LookObjects. On Awake it builds a LookDetector tagged with
 * the subclass's isPlayerCamera value. While enabled, it is registered with the
 * LookObjectController, which asks it through CanSeeObject whether it sees each object. Subclasses
 * decide visibility and can use RaycastBlockedTo for line-of-sight tests against obstacleLayer.
 */
using UnityEngine;

namespace GALRANIA.LookObjects
{
    public abstract class LookCamera : MonoBehaviour
    {
        public LayerMask obstacleLayer;
        public abstract bool isPlayerCamera { get; }
        public bool displayRaycastLines;
        [SerializeField]
        private Transform _damageRecieverTransform;
        /// <summary>
        /// Filled on the first read of damageReceiver; while the lookup returns null, GetComponent
        /// runs again on each read.
        /// </summary>
        private IDamageReceiver __damageReciever;

        public Transform damageRecieverTransform { get { return _damageRecieverTransform; } }
        public IDamageReceiver damageReceiver
        {
            get
            {
                if (__damageReciever == null)
                {
                    __damageReciever = _damageRecieverTransform.GetComponent<IDamageReceiver>();
                }
                return __damageReciever;
            }
        }

        public LookDetector thisDetector { get; private set; }

        private void Awake()
        {
            Initialize();
        }

        /// <summary>
        /// Virtual so subclasses can extend setup; an override that skips the base call leaves
        /// thisDetector null, and LookObject passes that detector to its events.
        /// </summary>
        protected virtual void Initialize()
        {
            thisDetector = new LookDetector(this, isPlayerCamera);
        }

        private void OnEnable()
        {
            GameServices.lookObjectController.AddLookCamera(this);
        }

        private void OnDisable()
        {
            // Removal also tells every registered LookObject to drop this camera, so a disabled
            // camera stops counting toward any object being observed.
            GameServices.lookObjectController.RemoveLookCamera(this);
        }

        /// <summary>
        /// Casts a ray from this transform's position towards a point and returns
        /// whether anything on the obstacle layer blocks the way.
        /// </summary>
        protected bool RaycastBlockedTo(Vector3 point)
        {
            Ray ray = new Ray(transform.position, point - transform.position);
            float distance = Vector3.Distance(transform.position, point);
            RaycastHit hit;

            // The ray is capped at the distance to the point, so obstacles beyond it do not count,
            // and trigger colliders are ignored.
            if (Physics.Raycast(ray, out hit, distance, obstacleLayer, QueryTriggerInteraction.Ignore))
            {
                if (displayRaycastLines == true)
                {
                    Debug.DrawRay(transform.position, point - transform.position, Color.red);
                }
                return true;
            }

            if (displayRaycastLines == true)
            {
                Debug.DrawRay(transform.position, point - transform.position, Color.blue);
            }

            return false;
        }

        public abstract bool CanSeeObject(LookObject obj);
    }
}
