/*
 * Shows a face item's overlay sprite while that item is equipped, driven by equip and unequip
 * messages.
 */
using UnityEngine;
using UnityEngine.UI;
using GALRANIA.Items;
using GALRANIA.Messages;

public class EquippedOverlay : MonoBehaviour
{
    [SerializeField] private Image overlayImage;

    void Awake()
    {
        Messenger.AddListener<EquippableItem>(GameEvents.PlayerEquippedItem, new Callback<EquippableItem>(OnPlayerEquipItem));
        Messenger.AddListener<EquippableItem>(GameEvents.PlayerUnequippedItem, new Callback<EquippableItem>(OnPlayerUnequipItem));
        overlayImage.enabled = false;
    }

    void OnPlayerUnequipItem(EquippableItem item)
    {
        // Unequipping any face item hides the overlay, whether or not that item had a sprite.
        if (item.equipmentType == EquipmentType.face)
        {
            overlayImage.enabled = false;
        }
    }

    void OnPlayerEquipItem(EquippableItem item)
    {
        Debug.Log("OnPlayerEquipItem message received in GameUI");
        // Equipping a face item without an overlay sprite leaves the overlay as it was.
        if (item.equipmentType == EquipmentType.face && item.overlaySprite != null)
        {
            Debug.Log("Activating overlay sprite");
            overlayImage.enabled = true;
            overlayImage.sprite = item.overlaySprite;
        }
    }
}
