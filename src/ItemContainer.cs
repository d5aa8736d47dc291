/*
 * Gives out the referenced item up to containerCount times and disables interaction once the count
 * reaches zero; the item is looked up in the item database on every click.
 */
using UnityEngine;
using GALRANIA.Items;
using FMODUnity;

public class ItemContainer : ClickableObject
{
    [SerializeField] protected ItemReference _containerItem;
    public ItemReference containerItem => _containerItem;

    [SerializeField] protected int containerCount = 0;

    public override void OnClick()
    {
        base.OnClick();
        if (containerItem == null)
        {
            Debug.LogError("Error, containerItem for pickupContainer is null. Gameobject name=" + name);
            return;
        }
        if (containerCount > 0)
        {
            Item item = GameServices.assetCaches.databaseStore.itemDatabase.GetItem(_containerItem);
            if (item.OnPickup())
            {
                RuntimeManager.PlayOneShot(item.pickupAudio);

                // Only successful pickups use a charge; with containerCount 2, two successful
                // clicks leave 0 and disable the container, while a count that starts at 0 never
                // gives anything.
                containerCount--;
                if (containerCount == 0)
                {
                    DisableInteraction();
                }
            }
        }
    }
}
