/*
 * Runs a refining machine: the knob picks one of five refinement levels, and the key starts a
 * timed cycle that converts whatever lies in an input box. OnChunkLoaded wires the key action and
 * the knob drag events. OnStreamableEnable resets the level to OneToOne and caches the database,
 * the belt material and the rotated bounds, and OnStreamableDisable stops everything and unhooks
 * the knob. A knob drag plays a looping sound until the drag ends, when OnKnobDragEnd snaps the
 * knob to a detent and sets the level. A key press runs _Refine, which sequences the sounds and
 * the key, belt and machine animations and calls DoConversion partway through; isRefining blocks a
 * second cycle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MEC;
using GALRANIA.Audio;
using GALRANIA.Items;
using GALRANIA.Streaming;
using GALRANIA.Messages;
using GALRANIA.Interactables;
using DG.Tweening;
using LlockhamIndustries.MiscUtil;

public class SCP914 : SimpleStreamableObject
{
    /// <summary>
    /// Only SetRefinement and OnStreamableEnable change this; DoConversion passes it to the
    /// database.
    /// </summary>
    public SCP914RefinementLevel currentRefinement
    {
        get;
        private set;
    }

    /// <summary>
    /// Knob detent angles in degrees, 45 apart, from Rough at -90 to VeryFine at 90, with
    /// oneToOneAngle at its default 0. OnKnobDragEnd snaps to these and SetRefinement matches them
    /// exactly, so they must stay whole numbers.
    /// </summary>
    private float roughAngle = -90f;
    private float coarseAngle = -45f;
    private float oneToOneAngle;
    private float fineAngle = 45f;
    private float veryFineAngle = 90f;

    [SerializeField]
    private ActionDrivenButton scp914key;
    [SerializeField]
    private SCP914Knob scp914knob;
    [SerializeField]
    private Animator animationController;
    [SerializeField]
    private Renderer gearsRenderer;

    [SerializeField]
    private BoundsObject inputBounds;
    [SerializeField]
    private BoundsObject outputBounds;
    [SerializeField]
    private LayerMask convertLayerMask;

    [SerializeField]
    private SoundEventData _leftDoorCloseSound;
    [SerializeField]
    private SoundEventData _rightDoorCloseSound;
    [SerializeField]
    private SoundEventData _leftDoorOpenSound;
    [SerializeField]
    private SoundEventData _rightDoorOpenSound;
    [SerializeField]
    private SoundEventData _coreRefineSound;
    [SerializeField]
    private SoundEventData _keyTurnSound;
    [SerializeField]
    private SoundEventData _knobTurnSound;
    [SerializeField]
    private SoundEventData _knobTurnSetSound;

    private SCP914Database scp914Database;

    /// <summary>
    /// Instanced belt material found by FindBeltMaterial; AnimateBelt scrolls its _MainTex offset.
    /// </summary>
    private Material beltMaterial;

    /// <summary>
    /// Handles kept so StopAndCleanup can kill the refine, animation and knob-sound coroutines.
    /// </summary>
    private CoroutineHandle _conversionRoutine;
    private CoroutineHandle _animationRoutine;
    private CoroutineHandle _knobSoundRoutine;

    // For random generation
    private string seed;
    private System.Random randomGenerator;

    /// <summary>
    /// isRefining guards On914Key against overlapping cycles. isAnimating is true while
    /// _Play914Animation watches the Main state, and _Refine waits on it.
    /// </summary>
    private bool isRefining;
    private bool isAnimating;

    /// <summary>
    /// Registered as the key's action in OnChunkLoaded; a press is ignored while a cycle is
    /// running.
    /// </summary>
    private void On914Key()
    {
        if (!isRefining)
        {
            _conversionRoutine = Timing.RunCoroutine(_Refine());
        }
    }

    /// <summary>
    /// Starts the per-frame knob sound loop; OnKnobDragEnd kills it through StopKnobDragSound.
    /// </summary>
    private void OnKnobDragBegin()
    {
        _knobSoundRoutine = Timing.RunCoroutine(_PlayKnobDragSound());
    }

    /// <summary>
    /// Snaps the released knob to the nearer of the two detents around its angle. For example, -60
    /// lies below coarseAngle and is 30 from Rough and 15 from Coarse, so it snaps to -45. Angles
    /// past either end fall into the first or last branch, so -100 snaps to Rough and 120 to
    /// VeryFine. On an exact tie, the first two branches pick the lower detent and the last two
    /// pick Fine.
    /// </summary>
    private void OnKnobDragEnd()
    {
        float knobAngle = scp914knob.currentAngle;
        float setAngle = 0f;

        if (knobAngle < coarseAngle)
        {
            float distanceToRough = Mathf.Abs(knobAngle - roughAngle);
            float distanceToCoarse = Mathf.Abs(knobAngle - coarseAngle);

            setAngle = distanceToRough > distanceToCoarse ? coarseAngle : roughAngle;
        }
        else if (knobAngle < oneToOneAngle)
        {
            float distanceToCoarse = Mathf.Abs(knobAngle - coarseAngle);
            float distanceToOneToOne = Mathf.Abs(knobAngle - oneToOneAngle);

            setAngle = distanceToCoarse > distanceToOneToOne ? oneToOneAngle : coarseAngle;
        }
        else if (knobAngle < fineAngle)
        {
            float distanceToOneToOne = Mathf.Abs(knobAngle - oneToOneAngle);
            float distanceToFine = Mathf.Abs(knobAngle - fineAngle);

            setAngle = distanceToFine > distanceToOneToOne ? oneToOneAngle : fineAngle;
        }
        else
        {
            float distanceToFine = Mathf.Abs(knobAngle - fineAngle);
            float distanceToVeryFine = Mathf.Abs(knobAngle - veryFineAngle);

            setAngle = distanceToFine > distanceToVeryFine ? veryFineAngle : fineAngle;
        }

        // The snapped angle is always one of the five detents, so the int cast passed to
        // SetRefinement is exact.
        scp914knob.RotateTo(setAngle);
        StopKnobDragSound();
        SetRefinement((int)setAngle);
    }

    /// <summary>
    /// Loops until killed, feeding the live knob angle to the sound's 914_knob parameter every
    /// frame.
    /// </summary>
    private IEnumerator<float> _PlayKnobDragSound()
    {
        _knobTurnSound.Play();
        while (true)
        {
            _knobTurnSound.SetParameter("914_knob", scp914knob.currentAngle);
            yield return Timing.WaitForOneFrame;
        }
    }

    /// <summary>
    /// Ends the drag loop, stops its sound and plays the set sound once.
    /// </summary>
    private void StopKnobDragSound()
    {
        Timing.KillCoroutines(_knobSoundRoutine);
        _knobTurnSound.Stop();
        _knobTurnSetSound.Play();
    }

    /// <summary>
    /// Compares the int angle with the float detents by value. An angle matching none logs an error
    /// and leaves the level unchanged.
    /// </summary>
    private void SetRefinement(int angle)
    {
        if (angle == roughAngle)
        {
            currentRefinement = SCP914RefinementLevel.Rough;
        }
        else if(angle == coarseAngle)
        {
            currentRefinement = SCP914RefinementLevel.Coarse;
        }
        else if(angle == oneToOneAngle)
        {
            currentRefinement = SCP914RefinementLevel.OneToOne;
        }
        else if (angle == fineAngle)
        {
            currentRefinement = SCP914RefinementLevel.Fine;
        }
        else if(angle == veryFineAngle)
        {
            currentRefinement = SCP914RefinementLevel.VeryFine;
        }
        else
        {
            Debug.LogError("Error; no refinement for angle: " + angle);
        }
    }

    /// <summary>
    /// Timeline: the key sound and key animation start at once, then after a 0.1 s wait the machine
    /// animation, belt and core sound start. timeUntilConversion is 5 - 0.92 = 4.08 and
    /// timeUntilOpen is 9.25 - 0.92 - 4.08 = 4.25. Counted from that wait, the doors close at 0.92
    /// s, conversion runs at 5 s and the doors open at 9.25 s.
    /// </summary>
    private IEnumerator<float> _Refine()
    {
        _keyTurnSound.Play();
        isRefining = true;
        scp914knob.DisableInteraction();
        scp914key.DisableInteraction();
        Timing.RunCoroutine(_AnimateKey());
        yield return Timing.WaitForSeconds(0.1f);
        _animationRoutine = Timing.RunCoroutine(_Play914Animation());
        AnimateBelt();

        float timeUntilClose = 0.92f;
        float timeUntilConversion = 5f - timeUntilClose;
        float timeUntilOpen = 9.25f - timeUntilClose - timeUntilConversion;

        _coreRefineSound.Play();
        // Play close doors sound.
        yield return Timing.WaitForSeconds(timeUntilClose);
        _leftDoorCloseSound.Play();
        _rightDoorCloseSound.Play();
        yield return Timing.WaitForSeconds(timeUntilConversion);       
        DoConversion();

        // Play open doors sound.
        yield return Timing.WaitForSeconds(timeUntilOpen);
        _leftDoorOpenSound.Play();
        _rightDoorOpenSound.Play();

        // Wait for animation to finish.
        while (isAnimating)
        {
            yield return Timing.WaitForOneFrame;
        }

        // The controls unlock only half a second after the Main animation has left its state, so a
        // new cycle cannot start mid-animation.
        yield return Timing.WaitForSeconds(0.5f);
        scp914knob.EnableInteraction();
        scp914key.EnableInteraction();
        isRefining = false;
    }

    /// <summary>
    /// Waits one frame after Play because the Animator reports the new state only after its next
    /// update. Without that frame, the loop could read the previous state and end at once.
    /// </summary>
    private IEnumerator<float> _Play914Animation()
    {
        isAnimating = true;
        animationController.Play("Main");
        yield return Timing.WaitForOneFrame;
        while (animationController.GetCurrentAnimatorStateInfo(0).IsName("Main"))
        {
            yield return Timing.WaitForOneFrame;
        }
        isAnimating = false;
    }

    /// <summary>
    /// Turns the key 90 degrees about world z over 1.5 s, then after 2 s turns it back to its
    /// starting rotation over 9 s.
    /// </summary>
    private IEnumerator<float> _AnimateKey()
    {
        Vector3 startRotation = scp914key.transform.rotation.eulerAngles;
        Vector3 targetRotation = new Vector3(startRotation.x, startRotation.y, startRotation.z + 90);
        scp914key.transform.DORotate(targetRotation, 1.5f);
        yield return Timing.WaitForSeconds(2f);
        scp914key.transform.DORotate(startRotation, 9f);
    }

    /// <summary>
    /// Scrolls the belt texture left by animTime * textureSpeed = 11 * 25 = 275 offset units over
    /// 11 s, with ease-in-out.
    /// </summary>
    private void AnimateBelt()
    {
        Vector2 offset = beltMaterial.GetTextureOffset("_MainTex");
        float animTime = 11f;
        float textureSpeed = 25f;
        float totalOffset = animTime * textureSpeed;
        beltMaterial.DOOffset(new Vector2(offset.x - totalOffset, offset.y), "_MainTex", animTime).SetEase(Ease.InOutQuad);
    }

    /// <summary>
    /// Collects what lies in the input box and sorts each collider. Objects with an ItemActor
    /// become items, the object whose name matches the player's becomes the player, and everything
    /// else becomes an entity; the Contains checks count an object with several colliders once.
    /// Items and entities go to the database with the current level, and returned item ingredients
    /// become new pickups. The player is carried over unchanged, the source items are announced and
    /// destroyed, entities are moved as they are, and everything is placed at random in the output
    /// box.
    /// </summary>
    private void DoConversion()
    {
        // The overlap box uses the input bounds' center and extents (half sizes, as OverlapBox
        // expects) with no rotation, and hits only colliders on convertLayerMask.
        Debug.Log("Doing conversion");
        // Box overlap collect items
        Collider[] convertedColliders = Physics.OverlapBox(inputBounds.bounds.center, inputBounds.bounds.extents,
            Quaternion.identity, convertLayerMask);

        // With nothing in the input box, nothing is destroyed or moved.
        if(convertedColliders == null || convertedColliders.Length == 0)
        {
            return;
        }

        List<ItemActor> convertedObjects = new List<ItemActor>();
        List<GameObject> convertedEntities = new List<GameObject>();
        GameObject playerObject = null;

        for (int i = 0; i < convertedColliders.Length; ++i)
        {
            ItemActor itemActor = convertedColliders[i].GetComponent<ItemActor>();
            if (itemActor != null)
            {
                if (!convertedObjects.Contains(itemActor))
                {
                    convertedObjects.Add(itemActor);
                }
            }
            else if (convertedColliders[i].gameObject.name.Equals(Engine.player.gameObject.name))
            {
                // The player is matched by object name, not by reference, and is never refined,
                // only moved to the output.
                playerObject = convertedColliders[i].gameObject;
            }
            else
            {
                if (!convertedEntities.Contains(convertedColliders[i].gameObject))
                {
                    convertedEntities.Add(convertedColliders[i].gameObject);
                }
            }
        }

        List<Item> convertedObjectList = new List<Item>();

        for (int i = 0; i < convertedObjects.Count; ++i)
        {
            convertedObjectList.Add(convertedObjects[i].item);
        }

        List<GameObject> refinedObjects = new List<GameObject>();
        // Results come back as ingredient references, chosen with a new System.Random made for
        // each conversion.
        IngredientReference[] refinedObjectReferences = scp914Database.TryRefineObjects(convertedObjectList,
            convertedEntities, currentRefinement, new System.Random());

        for (int i = 0; i < refinedObjectReferences.Length; ++i)
        {
            // A null reference is logged and skipped, and the loop goes on with the rest.
            if (refinedObjectReferences[i] == null)
            {
                Debug.LogError("Error, converted object ingredient reference is null");
                continue;
            }

            Ingredient ingredient = GameServices.assetCaches.databaseStore.itemDatabase.ingredientDatabase.GetIngredient(refinedObjectReferences[i]);

            // A reference with no ingredient ends the whole method: the input items stay in place,
            // and nothing is moved or destroyed.
            if(ingredient == null)
            {
                Debug.LogError("Error; ingredient is null.");
                return;
            }

            // Only item ingredients produce objects; entity ingredients are logged and yield
            // nothing.
            if (ingredient is ItemIngredient)
            {
                GameObject pickup = GameServices.pickupFactory.CreateInstance((ingredient as ItemIngredient).GetBackingReference());
                Debug.Log("Getting item " + pickup.name);
                refinedObjects.Add(pickup);
            }
            else if (ingredient is EntityIngredient)
            {
                Debug.LogError("No handler for entity ingredients yet");
            }
        }

        if (playerObject != null)
        {
            refinedObjects.Add(playerObject);
        }

        // Source items are destroyed only after every result has been created, and each one's
        // event fires before its Destroy call.
        for (int i = 0; i < convertedObjects.Count; ++i)
        {
            Messenger.Broadcast<GameObject>(SCPEvents.SCP914ItemConverted, convertedObjects[i].gameObject);
            Destroy(convertedObjects[i].gameObject);
        }

        // Input entities are not refined away; they move to the output alongside the results.
        refinedObjects.AddRange(convertedEntities);

        PlaceObjectsInOutput(refinedObjects);
    }

    /// <summary>
    /// Each object gets a random position inset 1 unit from the x and z edges and anywhere in y;
    /// with an output box from x 0 to 4, x falls between 1 and 3. Positions are chosen
    /// independently, so objects may overlap.
    /// </summary>
    private void PlaceObjectsInOutput(List<GameObject> convertedObjects)
    {
        Bounds bounds = outputBounds.bounds;

        for (int i = 0; i < convertedObjects.Count; ++i)
        {
            Vector3 position = new Vector3(UnityEngine.Random.Range(bounds.min.x + 1f, bounds.max.x - 1f),
                UnityEngine.Random.Range(bounds.min.y, bounds.max.y),
                UnityEngine.Random.Range(bounds.min.z + 1f, bounds.max.z - 1f));

            convertedObjects[i].transform.position = position;
        }
    }

    /// <summary>
    /// Runs each time the object streams in. The level resets to OneToOne, seed and randomGenerator
    /// are rebuilt from a new GUID's hash, and both boxes are rotated by the parent's angle to
    /// match the placed machine.
    /// </summary>
    public override void OnStreamableEnable(IStreamableParent parent)
    {
        currentRefinement = SCP914RefinementLevel.OneToOne;
        seed = Guid.NewGuid().ToString();
        randomGenerator = new System.Random(seed.GetHashCode());
        scp914Database = GameServices.assetCaches.databaseStore.scp914Database;
        beltMaterial = FindBeltMaterial();
        outputBounds.RotateBounds(parent.parentAngle);
        inputBounds.RotateBounds(parent.parentAngle);
    }

    /// <summary>
    /// Renderer.materials returns per-renderer copies whose names end in "(Instance)", which is why
    /// the match includes that suffix. Returns null when no such material exists.
    /// </summary>
    private Material FindBeltMaterial()
    {
        Material[] materials = gearsRenderer.materials;

        for (int i = 0; i < materials.Length; ++i)
        {
            if (materials[i].name.Equals("914_Belts (Instance)"))
            {
                return materials[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Undoes the knob subscriptions made in OnChunkLoaded; the key action is left set.
    /// </summary>
    public override void OnStreamableDisable()
    {
        StopAndCleanup();
        scp914knob.onDragBegin -= OnKnobDragBegin;
        scp914knob.onDragEnd -= OnKnobDragEnd;
    }

    /// <summary>
    /// Kills the cycle coroutines and unlocks the controls only while a cycle is running; every
    /// sound is stopped in either case.
    /// </summary>
    private void StopAndCleanup()
    {
        if (isRefining)
        {
            Timing.KillCoroutines(_conversionRoutine);
            Timing.KillCoroutines(_animationRoutine);
            Timing.KillCoroutines(_knobSoundRoutine);
            scp914knob.EnableInteraction();
            scp914key.EnableInteraction();
            isRefining = false;
        }

        _keyTurnSound.Stop();
        _knobTurnSound.Stop();
        _knobTurnSetSound.Stop();
        _coreRefineSound.Stop();
        _leftDoorCloseSound.Stop();
        _rightDoorCloseSound.Stop();
        _leftDoorOpenSound.Stop();
        _rightDoorOpenSound.Stop();
    }

    /// <summary>
    /// Inputs happen at chunk load initialization to allow for chunk transitions to occur, allowing easy moving in/out
    /// of the facility for SCP-914
    /// </summary>
    public override void OnChunkLoaded()
    {
        // Paired with OnStreamableDisable, which removes the two knob handlers added here.
        scp914key.SetAction(On914Key);
        scp914knob.onDragBegin += OnKnobDragBegin;
        scp914knob.onDragEnd += OnKnobDragEnd;
    }
}
