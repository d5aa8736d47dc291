/*
 * Spins progressIndicator clockwise at rotateSpeed degrees per second, frame-rate independent; 200
 * gives a full turn in 1.8 s.
 */
using UnityEngine;

//Spins the progress indicator while loading
public class LoadingIndicator : MonoBehaviour
{
    [SerializeField]
    private RectTransform progressIndicator;
    [SerializeField]
    private float rotateSpeed = 200f;

    private void Update()
    {
        progressIndicator.Rotate(0f, 0f, -rotateSpeed * Time.deltaTime);
    }
}
