/*
 * A one-time item pickup whose used state outlasts streaming and saving. A successful pickup
 * disables interaction, hides the model and writes true to the game saver's cached file, under a
 * key built from the SerializedIDComponent id. When the object is streamed back in, a stored true
 * restores that used state without giving the item again. Streaming out writes the current flag.
 */
using GALRANIA.Streaming;
using GALRANIA.Utils;
using UnityEngine;
using FMODUnity;

[RequireComponent(typeof(SerializedIDComponent))]
public class SingleItemContainer : ClickableObject, IStreamableObject
{
    [SerializeField] protected ItemReference _containerItem;
    public ItemReference containerItem => _containerItem;

    [SerializeField] private GameObject _itemModel;

    [SerializeField] private SerializedIDComponent _id;

    private bool hasBeenUsed = false;
    private string CACHE_KEY => "singleItemContainer_" + _id.id + "_hasBeenUsed";

    private void Reset()
    {
        // Reset runs in the editor when the component is added or reset, and links the required id
        // component.
        _id = gameObject.FindOrCreateComponent<SerializedIDComponent>();
    }

    public override void OnClick()
    {
        base.OnClick();

        GALRANIA.Items.Item item = GameServices.assetCaches.databaseStore.itemDatabase.GetItem(_containerItem);
        if (item.OnPickup())
        {
            OnPickup();
            RuntimeManager.PlayOneShot(item.pickupAudio);
            GameServices.gameSaver.cachedFile.Save(CACHE_KEY, true);
        }
    }

    private void OnPickup()
    {
        DisableInteraction();
        _itemModel.SetActive(false);
        hasBeenUsed = true;
    }

    public override void OnStreamableEnable(IStreamableParent parent)
    {
        base.OnStreamableEnable(parent);

        if (GameServices.gameSaver.cachedFile.KeyExists(CACHE_KEY))
        {
            hasBeenUsed = GameServices.gameSaver.cachedFile.Load<bool>(CACHE_KEY);
            if (hasBeenUsed)
            {
                OnPickup();
            }
        }
    }

    public override void OnStreamableDisable()
    {
        base.OnStreamableDisable();
        GameServices.gameSaver.cachedFile.Save(CACHE_KEY, hasBeenUsed);
    }
}
