/*
 * Shows the selected item's name, pickup sprite and description, and resets to a "No Item
 * Selected" placeholder on Awake and on every enable, so a reopened panel does not show a stale
 * item.
 */
using GALRANIA.Items;
using UnityEngine;
using UnityEngine.UI;

//Updates item details when the selected item changes
public class ItemDetailPanel : MonoBehaviour 
{
    public Text title;
    public Image itemImage;
    public Text description;
	
    private void Awake() 
    {
        OnItemUnselect();
    }

    private void OnEnable()
    {
        OnItemUnselect();
    }

    public void OnItemSelect(InventoryItem item)
    {
        title.text = item.editorName;
        itemImage.sprite = item.pickupSprite;
        description.text = item.pickupDescription;
    }


    public void OnItemUnselect()
    {
        title.text = "No Item Selected";
        itemImage.sprite = null;
        description.text = "";
    }
}
