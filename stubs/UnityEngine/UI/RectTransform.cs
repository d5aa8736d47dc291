// Stand-in for Unity's RectTransform and RectTransformUtility (UnityEngine): the rectangle computed from pivot and size delta, anchored at the centre of the parent's rectangle.
namespace UnityEngine
{
    public class RectTransform : Transform
    {
        private Vector2 _pivot = new Vector2(0.5f, 0.5f);
        private Vector2 _sizeDelta = new Vector2(100f, 100f);

        public Vector2 pivot
        {
            get { return _pivot; }
            set { KeepAnchoredPosition(() => _pivot = value); }
        }

        public Vector2 sizeDelta
        {
            get { return _sizeDelta; }
            set { KeepAnchoredPosition(() => _sizeDelta = value); }
        }

        // The pivot's position relative to the centre of the parent's rectangle.
        public Vector2 anchoredPosition
        {
            get
            {
                Vector3 local = localPosition;
                return new Vector2(local.x, local.y) - AnchorReference();
            }
            set
            {
                Vector2 position = AnchorReference() + value;
                localPosition = new Vector3(position.x, position.y, localPosition.z);
            }
        }

        public Rect rect
        {
            get
            {
                return new Rect(-_pivot.x * _sizeDelta.x, -_pivot.y * _sizeDelta.y, _sizeDelta.x, _sizeDelta.y);
            }
        }

        private Rect ParentRect()
        {
            RectTransform parentRect = parent as RectTransform;
            return parentRect != null ? parentRect.rect : new Rect(0f, 0f, 0f, 0f);
        }

        private Vector2 AnchorReference()
        {
            Rect parentRect = ParentRect();
            return new Vector2(parentRect.x + parentRect.width * 0.5f, parentRect.y + parentRect.height * 0.5f);
        }

        // Unity keeps anchoredPosition when the layout values change, moving the local position instead.
        private void KeepAnchoredPosition(System.Action change)
        {
            Vector2 kept = anchoredPosition;
            change();
            anchoredPosition = kept;
        }
    }

    public static class RectTransformUtility
    {
        // Casts the screen point through the camera's view (straight ahead without a camera) onto the rectangle's plane.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            Vector3 origin = new Vector3(screenPoint.x, screenPoint.y, 0f);
            Vector3 direction = Vector3.forward;
            if (cam != null)
            {
                Transform view = cam.transform;
                float width = cam.targetTexture != null ? cam.targetTexture.width : Screen.width;
                float height = cam.targetTexture != null ? cam.targetTexture.height : Screen.height;
                // Treats the camera as a perspective camera covering its whole target; Unity goes
                // through Camera.ScreenPointToRay, which also takes an orthographic camera and the
                // camera's pixel rect into account.
                float tanHalf = (float)System.Math.Tan(cam.fieldOfView * System.Math.PI / 360.0);
                float x = (2f * screenPoint.x / width - 1f) * tanHalf * width / height;
                float y = (2f * screenPoint.y / height - 1f) * tanHalf;
                origin = view.position;
                direction = view.right * x + view.up * y + view.forward;
            }
            Vector3 normal = rect.rotation * Vector3.forward;
            float facing = Vector3.Dot(direction, normal);
            if (Mathf.Approximately(facing, 0f))
            {
                return false;
            }
            float distance = Vector3.Dot(rect.position - origin, normal) / facing;
            if (distance < 0f)
            {
                return false;
            }
            localPoint = rect.InverseTransformPoint(origin + direction * distance);
            return true;
        }
    }
}
