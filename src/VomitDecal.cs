/*
 * Awake chains three DOTween scale tweens: the object grows to growSize over 10 seconds, then to a
 * random larger size over 15 seconds, then shrinks to 0.01 over lifetime × 60 seconds. After that,
 * the object is destroyed.
 */
using UnityEngine;
using DG.Tweening;
using LlockhamIndustries.Decals;

public class VomitDecal : MonoBehaviour
{
    public float lifetime = 15.0f;
    public float growSize = 2.0f;

    private Tween growthTween;
    private bool startDecaying;
    private float decayTime;

    private ProjectionRenderer projectionRenderer;

    void Awake()
    {
        growthTween = DOTween.To(() => transform.localScale, x => transform.localScale = x, Vector3.one * growSize, 10.0f);
        // Chosen once in Awake, between growSize + 0.5 and growSize + 1; with growSize 2, it falls
        // between 2.5 and 3.
        float largestExtents = Random.Range(growSize + 0.5f, growSize + 1.0f);
        growthTween.OnComplete(() =>
        {
            growthTween = DOTween.To(() => transform.localScale, x => transform.localScale = x, new Vector3(largestExtents, largestExtents, largestExtents), 15.0f);
            growthTween.OnComplete(() =>
            {
                startDecaying = true;
                // startDecaying marks the shrink phase. With the default lifetime of 15, the
                // shrink takes 900 seconds.
                DOTween.To(() => transform.localScale, x => transform.localScale = x, Vector3.one * 0.01f, lifetime * 60.0f).OnComplete(OnDecayComplete);
            });
        });
    }

    void Start()
    {
        projectionRenderer = GetComponent<ProjectionRenderer>();
    }

    void OnDecayComplete()
    {
        Destroy(gameObject);
    }

}
