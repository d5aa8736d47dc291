/*
 * A named trigger volume that filters Unity enter and exit callbacks by a layer mask. Passing
 * events go to the onEnterTrigger and onExitTrigger events and to any delegates set through the
 * deprecated Register overloads. Initialize, run on streaming enable, resolves or creates the
 * collider, makes it a trigger and moves the object to the EventTrigger layer. The query methods
 * test what overlaps the collider's world bounds, filtered by triggerLayers and ignoring other
 * triggers.
 */
using GALRANIA.Streaming;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GALRANIA.Utils;
using MEC;

public class EventTrigger : SimpleStreamableObject
{
    [SerializeField]
    private string _triggerName;
    /// <summary>
    /// Never null: a missing name reads as an empty string, so callers can call Equals on it
    /// directly.
    /// </summary>
    public string triggerName
    {
        get
        {
            if(string.IsNullOrEmpty(_triggerName))
            {
                return "";
            }

            return _triggerName;
        }
    }

    /// <summary>
    /// Bit i set means layer i raises the events and is included in the overlap queries.
    /// </summary>
    public LayerMask triggerLayers;

    public EnterEventTrigger onEnterTrigger;
    public ExitEventTrigger onExitTrigger;

    Action<Collider> enterAction;
    System.Action<Collider> exitAction;

    [SerializeField]
    private Collider _collider;
    /// <summary>
    /// Throws while no collider exists, that is before Initialize on an object that has none
    /// assigned.
    /// </summary>
    public Bounds bounds { get { return _collider.bounds; } }

    [SerializeField]
    [Tooltip("Only set this if you know what you're doing!")]
    bool overrideTriggerLayer;

    /// <summary>
    /// Ten-slot buffer used by ContainsCollider, so it sees at most ten hits per query.
    /// </summary>
    Collider[] objectsInsideTrigger = new Collider[10];



    /// <summary>
    /// When set, Initialize replaces any assigned collider with the one on this GameObject.
    /// </summary>
    [SerializeField]
    bool _forceGetCollider = false;


    protected bool isInitialized = false;

    public void Initialize()
    {
        // Repeat calls, such as later streaming enables or Awake in a subclass, return here, so
        // the nudge coroutine is queued once.
        if(isInitialized)
        {
            return;
        }

        if (_collider == null || _forceGetCollider)
        {
            _collider = gameObject.GetComponent<Collider>();

            if(_collider == null)
            {
                GenerateDefaultCollider();
            }
        }

        // This also applies to assigned colliders, so one left solid in the inspector still acts
        // as a trigger.
        _collider.isTrigger = true;

        //Don't do this if we want to manage collider setup manually.
        if (!overrideTriggerLayer)
        {
            gameObject.layer = LayerMask.NameToLayer("EventTrigger");
        }

        Timing.RunCoroutine(_FixTriggers());
        isInitialized = true;
    }

    public override void OnStreamableEnable(IStreamableParent parent)
    {
        Initialize();
    }

    private IEnumerator<float> _FixTriggers() //Nudges the object so OnTriggerEnter fires for colliders already inside after instantiation.
    {
        // The move and the move back happen within one step after a frame's wait, so the object
        // ends at its original position.
        yield return float.NegativeInfinity;

        Vector3 originalPosition = gameObject.transform.position;
        originalPosition.x += .0001f;
        gameObject.transform.position = originalPosition;
        originalPosition.x -= .0001f;
        gameObject.transform.position = originalPosition;
    }

    //Uses box collider
    public void GenerateDefaultCollider()
    {
        // Initialize calls this only when no collider was found, so this guard trips only on
        // direct calls.
        if(_collider != null)
        {
            Debug.LogError("Error, trigger notifier's collider is already generated");
            return;
        }

        _collider = gameObject.AddComponent<BoxCollider>();
        _collider.isTrigger = true;
    }

    [Obsolete("Register is deprecated, please subscribe to onEnterTrigger / onExitTrigger instead.")]
    public void Register(Action<Collider> enterAction, System.Action<Collider> exitAction = null)
    {
        RegisterActions(enterAction, exitAction);
    }

    [Obsolete("Register is deprecated, please subscribe to onEnterTrigger / onExitTrigger instead. You can call SetLayers to set the trigger layers.")]
    public void Register(LayerMask triggerLayers, Action<Collider> enterAction, System.Action<Collider> exitAction)
    {
        this.triggerLayers = triggerLayers;
        RegisterActions(enterAction, exitAction);
    }

    private void RegisterActions(Action<Collider> enterAction, System.Action<Collider> exitAction)
    {
       // The deprecated delegates run alongside the events, not instead of them; a second Register
       // replaces the first pair.
       this.enterAction = enterAction;
       this.exitAction = exitAction;
    }

    void OnTriggerEnter(Collider other)
    {
        //Strips the mask to just the available layers, then compares the others layer to the masked layers
        if (triggerLayers == (triggerLayers | (1 << other.gameObject.layer)))
        {
            // The deprecated delegate runs before the event subscribers.
            enterAction?.Invoke(other);
            onEnterTrigger?.Invoke(other);
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (triggerLayers == (triggerLayers | (1 << other.gameObject.layer)))
        {
            exitAction?.Invoke(other);
            onExitTrigger?.Invoke(other);
        }
    }

    public int GetNumObjectsInCollider()
    {
        Collider[] objects = GetObjectsInCollider();
        int numObjects = 0;
        
        for(int i = 0; i<objects.Length; i++)
        {
            if(Utilities.CheckColliderLayer(objects[i], "Units")) //If we hit an NPC
            {
                numObjects++;
            }
            else //If we hit anything else
            {
                numObjects++;
            }
        }

        return numObjects;
    }

    public Collider[] GetObjectsInCollider()
    {
        // Uses the collider's world-space axis-aligned bounds, so a rotated collider is tested as
        // its enclosing box rather than its own shape.
        return Physics.OverlapBox(_collider.bounds.center, _collider.bounds.extents, Quaternion.identity, triggerLayers, QueryTriggerInteraction.Ignore);
    }

    public GameObject[] GetUniqueObjectsInCollider()
    {
        Collider[] colliders = GetObjectsInCollider();
        // The set removes duplicate GameObjects that own several overlapping colliders.
        HashSet<GameObject> objects = new HashSet<GameObject>();

        for(int i=0; i< colliders.Length; i++)
        {
            objects.Add(colliders[i].gameObject);
        }

        return objects.ToArray();
    }

    public bool PlayerInCollider(out Collider playerCollider) //Returns the first collider inside the trigger that belongs to the player.
    {
        // Allocates a fresh array on each call, so there is no cap on hits here; the out value is
        // null whenever false is returned.
        Collider[] objectsInsideTrigger = Physics.OverlapBox(_collider.bounds.center, _collider.bounds.extents, Quaternion.identity, triggerLayers, QueryTriggerInteraction.Ignore);

        if(objectsInsideTrigger.Length == 0)
        {
            playerCollider = null;
            return false;
        }

        for(int i=0; i<objectsInsideTrigger.Length; i++)
        {
            if(Utilities.IsColliderPlayer(objectsInsideTrigger[i]))
            {
                playerCollider = objectsInsideTrigger[i];
                return true;
            }
        }

        playerCollider = null;
        return false;
    }

    public bool PlayerInCollider() //Returns if the player is in the collider.
    {
        Collider[] objectsInsideTrigger = Physics.OverlapBox(_collider.bounds.center, _collider.bounds.extents, Quaternion.identity, triggerLayers, QueryTriggerInteraction.Ignore);

        if (objectsInsideTrigger.Length == 0)
        {
            return false;
        }

        for (int i = 0; i < objectsInsideTrigger.Length; i++)
        {
            if (Utilities.IsColliderPlayer(objectsInsideTrigger[i]))
            {
                return true;
            }
        }

        return false;
    }

    public bool ContainsCollider(Collider collider)
    {
        int hitCount = Physics.OverlapBoxNonAlloc(_collider.bounds.center, _collider.bounds.extents, objectsInsideTrigger, Quaternion.identity, triggerLayers, QueryTriggerInteraction.Ignore);
        // hitCount limits the search to entries written by this query, so stale colliders left in
        // the buffer by earlier calls can't match.
        return Array.IndexOf(objectsInsideTrigger, collider, 0, hitCount) >= 0;
    }

    public void SetBounds(Bounds b)
    {
        // Requires a BoxCollider, such as the one GenerateDefaultCollider adds. center and size
        // are set in the collider's local space.
        BoxCollider bc = _collider as BoxCollider;
        bc.center = b.center;
        bc.size = b.size;
    }

    public void SetLayers(LayerMask mask)
    {
        this.triggerLayers = mask;
    }

    public void SetDefaultLayers()
    {
        // Builds a mask of the Player and NoClip layer bits; the shift binds tighter than OR, so
        // each layer becomes its own bit first.
        SetLayers(1 << LayerMask.NameToLayer("Player") | 1 << LayerMask.NameToLayer("NoClip"));
    }
}
