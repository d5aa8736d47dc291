/*
 * A UI icon that shows a follower's sprite and exposes a mask with fill limits to the
 * IMaskActionTarget interface. Clearing or disabling the icon drops the data and resets the mask.
 */
using GALRANIA.UI;
using UnityEngine;

namespace GALRANIA.Entities.Followers {
    public class FollowerIcon : MonoBehaviour, IMaskActionTarget {

        [SerializeField] private TheraBytes.BetterUi.BetterImage image;
        
        [SerializeField] private float _minFill = 48f;
        
        [SerializeField] private RectTransform _mask;
        
        [SerializeField] private float _maxFill;

        public RectTransform mask => _mask;
        public float minFill => _minFill;
        public float maxFill => _maxFill;

        private FollowerData data;

        public void SetData(FollowerData data) {
            this.data = data;
            image.sprite = data.followerIcon;
        }

        public void Clear() {
            data = null;
            ResetMask();
        }

        private void OnDisable() {
            Clear();
        }

        public void ResetMask() {
             // Sets the mask width to minFill and its height to 0.
             mask.sizeDelta = new Vector2(minFill, 0f);
        }

        /// <summary>
        /// Scales the gap between the two fill values by ratio, then clamps the result with maxFill
        /// as the lower bound and the gap as the upper bound.
        /// </summary>
        public float GetMaskFill(float ratio) {
            float difference = Mathf.Abs(_maxFill - _minFill);
            return Mathf.Clamp(difference * ratio, _maxFill, difference);
        }
        
    }
}
