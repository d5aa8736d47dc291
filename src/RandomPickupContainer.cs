/*
 * Gives out a randomly chosen item from a list of entries, each pairing an item reference with
 * visual objects that count its remaining stock. A click draws an entry; an entry with no objects
 * left is removed for good and the draw repeats. A successful pickup plays the item's audio,
 * destroys one random object of that entry and calls the single registered callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;

[Serializable]
public class RandomPickupContainer : ClickableObject
{
    [SerializeField] private List<RandomPickupContainerItem> _containerItems;
    public List<RandomPickupContainerItem> containerItems => _containerItems;

    private GALRANIA.Items.ItemDatabase _itemDatabase => GameServices.assetCaches.databaseStore.itemDatabase;

    private Action onPickupAction;

    protected override void Init()
    {
        base.Init();
        if (_containerItems == null)
        {
            _containerItems = new List<RandomPickupContainerItem>();
        }
    }

    public override void OnClick()
    {
        base.OnClick();

        if (_containerItems.Count > 0)
        {
            int randomIndex = UnityEngine.Random.Range(0, _containerItems.Count);
            bool itemFound = false;
            RandomPickupContainerItem pickupItem = _containerItems[randomIndex];
            ItemReference itemReference = pickupItem.containerItem;
            int visualObjectsCount = pickupItem.relatedObjects.Count;

            while (!itemFound)
            {
                if (_containerItems.Count == 0)
                {
                    return;
                }

                // Example: with object counts [2, 0, 1], drawing index 1 removes that entry and
                // redraws from the two left; the loop ends on an entry that has objects, or
                // returns once the list is empty.
                if (visualObjectsCount > 0)
                {
                    itemFound = true;
                }
                else
                {
                    _containerItems.RemoveAt(randomIndex);
                    if (_containerItems.Count == 0)
                    {
                        return;
                    }
                    randomIndex = UnityEngine.Random.Range(0, _containerItems.Count);
                    pickupItem = _containerItems[randomIndex];
                    itemReference = pickupItem.containerItem;
                    visualObjectsCount = pickupItem.relatedObjects.Count;
                }
            }

            GALRANIA.Items.Item item = _itemDatabase.GetItem(itemReference);
            // When OnPickup fails, nothing is removed and the callback is skipped.
            if (item.OnPickup())
            {
                RuntimeManager.PlayOneShot(item.pickupAudio);

                pickupItem.RemoveObject();

                if (onPickupAction != null)
                {
                    onPickupAction();
                }
            }
        }
    }

    public void RegisterPickupAction(Action onPickupAction)
    {
        // Replaces any earlier callback instead of adding to it.
        this.onPickupAction = onPickupAction;
    }

}
[Serializable]
public class RandomPickupContainerItem
{
    [SerializeField] private ItemReference _containerItem;
    public ItemReference containerItem => _containerItem;

    [SerializeField] private List<GameObject> _relatedObjects;
    public List<GameObject> relatedObjects => _relatedObjects;

    public void RemoveObject()
    {
        // OnClick calls this only for entries with at least one object; Random.Range with int
        // bounds excludes the upper bound, so the index is valid. Destroy removes the object at
        // the end of the frame.
        int randomIndex = UnityEngine.Random.Range(0, _relatedObjects.Count);
        GameObject go = _relatedObjects[randomIndex];
        _relatedObjects.RemoveAt(randomIndex);

        UnityEngine.Object.Destroy(go);
    }
}
