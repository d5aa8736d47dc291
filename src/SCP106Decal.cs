/*
 * Grows a decal in two timed stages, shrinks it over minutes and then destroys it, and slows the
 * player's walk and sprint while they stand inside it. Awake builds the whole tween chain and both
 * stat effects, and subscribes to the trigger's enter and exit events. insideCount tracks entries
 * not yet matched by an exit, so OnDecayComplete can stop each still-active effect before the
 * object goes away.
 */
using DG.Tweening;
using LlockhamIndustries.Decals;
using UnityEngine;

public class SCP106Decal : MonoBehaviour
{
    [SerializeField]
    private float _growTimeSeconds = 20;
    [SerializeField]
    private float _decayTimeMinutes = 15;
    [SerializeField]
    [Tooltip("Increase above 0 to add some randomness to the decal size")]
    [Range(0f, 999f)]
    private float randomGrowthFactor;
    [SerializeField]
    private float growSize = 2f;
    private Tween growthTween;
    private bool startDecaying;
    private float decayTime;

    [SerializeField]
    private ProjectionRenderer projectionRenderer;
    [SerializeField]
    private InstanceEventTrigger playerNotifier;

    private ModifyStatEffect walkAction;
    private ModifyStatEffect sprintAction;
    private int insideCount;

    [SerializeField]
    private FloatModifier walkStatModifier;
    [SerializeField]
    private FloatModifier sprintStatModifier;

    /// <summary>
    /// Both targets are computed from the scale at Awake, before any tween runs. With scale 1,
    /// growSize 2 and randomGrowthFactor 0, the decal reaches 2 in 20 * 0.33 = 6.6 s, then a random
    /// size from 2.5 to 3 in 13.2 s, then shrinks to 0.01 over 15 * 60 = 900 s.
    /// </summary>
    private void Awake()
    {
        float newGrowSize = growSize + UnityEngine.Random.Range(0f, randomGrowthFactor); 
        Vector3 firstGrowthSize = transform.localScale * growSize; 
        growthTween = DOTween.To(() => transform.localScale, x => transform.localScale = x, firstGrowthSize, _growTimeSeconds * 0.33f);
        float finalGrowthFactor = UnityEngine.Random.Range(newGrowSize + 0.5f, newGrowSize + 1f);
        Vector3 secondGrowthSize = transform.localScale * finalGrowthFactor;
        
        growthTween.OnComplete(() =>
        {
            growthTween = DOTween.To(() => transform.localScale, x => transform.localScale = x, secondGrowthSize, _growTimeSeconds * 0.66f);
            growthTween.OnComplete(() =>
            {
                
                startDecaying = true;
                DOTween.To(() => transform.localScale, x => transform.localScale = x, Vector3.one * 0.01f, _decayTimeMinutes * 60f).OnComplete(OnDecayComplete);
            });
        });

        playerNotifier.onEnterTrigger += OnPlayerEnterDecal;
        playerNotifier.onExitTrigger += OnPlayerExitDecal;

        walkAction = ScriptableObject.CreateInstance<ModifyStatEffect>();
        walkAction.statModifier = walkStatModifier;
        walkAction.statName = "WalkSpeed";

        sprintAction = ScriptableObject.CreateInstance<ModifyStatEffect>();
        sprintAction.statModifier = sprintStatModifier;
        sprintAction.statName = "SprintSpeed";
    }

    /// <summary>
    /// Stops both effects once for each entry still counted, bringing insideCount to 0, before
    /// destroying the object.
    /// </summary>
    private void OnDecayComplete()
    {
        for (; insideCount > 0; insideCount--)
        {
            walkAction.Stop();
            sprintAction.Stop();
        }
        Destroy(gameObject);
    }

    /// <summary>
    /// Each entry starts both effects and each exit stops them once, so starts and stops stay
    /// paired per overlap.
    /// </summary>
    private void OnPlayerEnterDecal(Collider collider)
    {
        insideCount++;
        walkAction.Start();
        sprintAction.Start();
    }

    private void OnPlayerExitDecal(Collider collider)
    {
        insideCount--;
        walkAction.Stop();
        sprintAction.Stop();
    }
}
