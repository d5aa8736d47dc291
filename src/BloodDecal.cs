/*
 * Grows a blood decal in three chained DOTween stages started in Awake. It first scales up to
 * growSize over 10 seconds, then to a random size just above that over 15 seconds. It then shrinks
 * to 0.01 over lifetime minutes, after which the game object is destroyed. The bleed sound plays
 * on the player when the decal spawns.
 */
using GALRANIA.Audio;
using DG.Tweening;
using LlockhamIndustries.Decals;
using UnityEngine;

public class BloodDecal : MonoBehaviour
{
    [SerializeField]
    private SoundEventData _bleedSound;
    private Tween growthTween;
    private bool startDecaying;
    private float decayTime;
    public float lifetime = 15;
    public float growSize = 2.0f;
    private ProjectionRenderer  projectionRenderer;

	void Awake ()
    {
        growthTween = DOTween.To(() => this.transform.localScale, x => this.transform.localScale = x, Vector3.one * growSize, 10);
        _bleedSound.Play(Engine.player.gameObject);
        // Picked once per decal; with growSize 2 the second stage ends at a uniform size between
        // 2.5 and 3.
        var largestExtents = Random.Range(growSize + 0.5f, growSize + 1f);
        growthTween.OnComplete(() => {
            growthTween = DOTween.To(() => this.transform.localScale, x => this.transform.localScale = x, new Vector3(largestExtents, largestExtents, largestExtents), 15);
            growthTween.OnComplete(() => {
                startDecaying = true;
                // The duration is lifetime times 60 seconds, so the default 15 gives 900 seconds
                // of shrinking.
                DOTween.To(() => this.transform.localScale, x => this.transform.localScale = x, Vector3.one * 0.01f, lifetime * 60).OnComplete(OnDecayComplete);
            });
        });
    }

    private void Start()
    {
        projectionRenderer = GetComponent<ProjectionRenderer>();
    }

    void OnDecayComplete()
    {
        Destroy(this.gameObject);
    }
}
