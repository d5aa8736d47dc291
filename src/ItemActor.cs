/*
 * A clickable world object that gives its Item to the player on click and then destroys itself.
 * GeneratePickupActor builds one at runtime from an item's pickup model: it wires the collider, an
 * optional Rigidbody and the interaction text, then calls Init. The data field is assigned only
 * there. Freeze and Unfreeze switch physics on that Rigidbody.
 */
using UnityEngine;
using GALRANIA.Interactables.Components;
using GALRANIA.Utils;
using GALRANIA.Items;
using GALRANIA.Messages;
using FMODUnity;


public class ItemActor : ClickableObject
{
    [SerializeField] private Item _itemData;
    public Item item => _itemData;

    [SerializeField] private string _itemEventId;
    public string itemEventId => _itemEventId;

    [SerializeField] private Rigidbody rigidbody;

    private InteractionData data;

    protected override void Init()
    {
        base.Init();
    }

    public override void OnClick()
    {
        base.OnClick();
        // Nothing happens when OnPickup returns false; on success the ItemPickedUp broadcast goes
        // out before destruction, so listeners still receive a live actor.
        if (_itemData.OnPickup())
        {
            Messenger.Broadcast(GameEvents.ItemPickedUp, this);

            RuntimeManager.PlayOneShot(_itemData.pickupAudio);

            DestroyImmediate(gameObject);
            DestroyImmediate(this);
        }
    }

    public void Unfreeze()
    {
        // With usePhysics false no Rigidbody is attached, which makes Freeze and Unfreeze do
        // nothing.
        if (rigidbody != null)
        {
            rigidbody.isKinematic = false;
            rigidbody.useGravity = true;
        }
    }

    public void Freeze()
    {
        if (rigidbody != null)
        {
            rigidbody.isKinematic = true;
            rigidbody.useGravity = false;
        }
    }

    public override InteractionData GetInteractionData()
    {
        return data;
    }

    public static GameObject GeneratePickupActor(Item item, string eventId = null, bool usePhysics = true)
    {
        if (item.pickupModel == null)
        {
            Debug.LogError("Error, pickup model for pickup: "+ item.editorName + " is null.");
            return null;
        }

        GameObject go = Instantiate(item.pickupModel);
        go.name = item.editorName;

        // Spawns at the world origin, whatever position the prefab has.
        go.transform.position = Vector3.zero;

        ItemActor ia = go.AddComponent<ItemActor>();
        ia._itemData = item;
        ia.interactCollider = go.GetComponent<Collider>();
        if (usePhysics)
        {
            ia.rigidbody = go.FindOrCreateComponent<Rigidbody>();
        }
        ia.data = new InteractionData();
        ia.data.SetText("Pickup", item.itemName);
        ia._itemEventId = eventId;
        // Init runs after every field is set.
        ia.Init();
        return go;
    }

}
