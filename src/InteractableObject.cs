using GALRANIA.Interactables.Components;
using GALRANIA.Streaming;
using GALRANIA.Utils;
using MEC;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base for targetable objects; sets the interaction layer, finds a collider, and adds a highlight
/// while targeted.
/// </summary>
public abstract class InteractableObject : SimpleStreamableObject, ITargetable
{
    //This object may also have a different collider used for the actual interacting, e.g. a door. 
    public Collider interactCollider;
    protected HighlightingSystem.Highlighter highlightComponent;
    private bool isHighlighting;
    [SerializeField]
    private bool useHighlighting=true;

    [SerializeField]
    private bool overrideHighlightMesh;
    GameObject meshToHighlight
    {
        get
        {
            if(!overrideHighlightMesh)
            {
                return gameObject;
            }
            else
            {
                return _highlightMeshOverride;
            }
        }
    }
    [SerializeField]
    private GameObject _highlightMeshOverride;

    //General layer for interactable objects
    public const string MAIN_INTERACTABLE_LAYER = "InteractableObject";

    //The alternate layer that interactables can use if they don't want to collide with the player. If they do collision with the player, then 
    //the player raycast can't be sent through them to hit things behind them
    public const string NO_COLLISION_INTERACTABLE_LAYER = "InteractableObjectNoCollision";

    [SerializeField]
    protected bool _specifyInteractionData;
    [SerializeField]
    protected InteractionData _interactionData;
    [SerializeField]
    private bool _disableCollisionWithPlayer;

    [SerializeField]
    private bool _overrideIconPosition;
    public bool overrideIconPosition { get { return _overrideIconPosition; } }

    [Tooltip("The cursor will use this position for placement instead")]
    [SerializeField]
    private Transform _iconPositionOverride;
    public Transform iconPositionOverride { get { return _iconPositionOverride; } }

    void Awake()
    {
        Init();
    }

    /// <summary>
    /// Any Highlighter already on the object is removed, so one is added only by OnTarget.
    /// </summary>
    protected virtual void Init()
    {
        //Set the layer
        if (_disableCollisionWithPlayer)
        {
            gameObject.layer = LayerMask.NameToLayer(NO_COLLISION_INTERACTABLE_LAYER);
        }
        else //Default configuration - player collision/interaction
        {
            gameObject.layer = LayerMask.NameToLayer(MAIN_INTERACTABLE_LAYER);
        }

        if (interactCollider == null)
        {
            //Interactable objects require a collider
            interactCollider = GetComponentInChildren<Collider>();

            //Item actors are exempt from the collider requirement
            if (interactCollider == null && !(this is ItemActor))
            {
                Debug.LogError("Error, interactable objects require a collider. No collider found for " + name);
            }
        }

        highlightComponent = GetComponent<HighlightingSystem.Highlighter>();
        if (highlightComponent != null)
        {
            // Removes any Highlighter found on this object at start.
            Destroy(highlightComponent); //THE WHOLE VOLUMETRIC FOG THING ADDS A HIGHLIGHTER TO EVERYTHING!!!
        }
    }

    //Visually highlights the object while it is targeted.
    public virtual void OnTarget()
    {
        if (useHighlighting)
        {
            isHighlighting = true;
            // Added again on each target, because untargeting destroys it.
            highlightComponent = Utilities.FindOrCreateComponent<HighlightingSystem.Highlighter>(meshToHighlight);
            highlightComponent.ConstantParams(Color.white);
            highlightComponent.ConstantOn(.25f);
        }
    }

    public virtual void OnUntarget()
    {
        // Also runs when highlighting is off but a highlight is still active, so it is always
        // cleared.
        if (useHighlighting || isHighlighting)
        {
            isHighlighting = false;
            if (highlightComponent != null)
            {
                highlightComponent.ConstantOff(.25f);
            }

            if (gameObject.activeInHierarchy)
            {
                // Waits for the 0.15 s fade before destroying, and skips it if the object was
                // targeted again meanwhile.
                Timing.RunCoroutine(_DisableHighlight());
            }
            else
            {
                if (highlightComponent != null)
                {
                    // Coroutines cannot wait on an inactive object, so the highlight is destroyed
                    // at once.
                    Destroy(highlightComponent);
                }
            }
        }
    }

    IEnumerator<float> _DisableHighlight()
    {
        yield return Timing.WaitForSeconds(.15f);
        if (!isHighlighting)
        {
            if (highlightComponent != null)
            {
                Destroy(highlightComponent);
            }
        }
    }

    public void DisableInteraction()
    {
        // Moving it to Default takes it off the interaction layers.
        gameObject.layer = LayerMask.NameToLayer("Default");
    }

    public void EnableInteraction()
    {
        gameObject.layer = LayerMask.NameToLayer(_disableCollisionWithPlayer ? NO_COLLISION_INTERACTABLE_LAYER : MAIN_INTERACTABLE_LAYER);
    }

    public virtual InteractionData GetInteractionData()
    {
        if (_specifyInteractionData)
        {
            return _interactionData;
        }
        // Returns null unless _specifyInteractionData is set, so callers must handle null.
        return null;
    }
}
