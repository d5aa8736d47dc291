/*
 * An interactable that zooms the camera onto it: it exposes the camera transform to use and raises
 * onZoomBegin and onZoomEnd when a zoom starts or ends.
 */
using GALRANIA.Messages;
using UnityEngine;

namespace GALRANIA.Interactables
{
    public class ZoomableObject : InteractableObject
    {
        [SerializeField]
        private Transform _cameraTransform;

        public Transform cameraTransform => _cameraTransform;

        public ZoomBegin onZoomBegin;
        public ZoomEnd onZoomEnd;

        public virtual void OnZoomBegin()
        {  
           onZoomBegin?.Invoke();           
        }

        public virtual void OnZoomEnd()
        {
            onZoomEnd?.Invoke();
        }
    }
}
