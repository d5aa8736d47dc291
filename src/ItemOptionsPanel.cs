/*
 * Builds a context menu of buttons for an item's inventory use actions, placed at a given screen
 * position under the inventory UI.
 */
using System.Collections.Generic;
using GALRANIA.Items;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ItemOptionsPanel : MonoBehaviour
{
    public GameObject optionPrefab;
    public RectTransform fillWithActions;

    // internal vars that are accessed in inspector (removes warnings)
    [SerializeField]
    private TMP_Text actionHintText;
    [SerializeField]
    private Image actionHintBox;
    public List<Button> optionButtons;


    public void Initialize(ItemInventoryUI parentUI, InventoryItem parent, Vector2 pos)
    {
        Debug.Log("creating an item options panel for: " + parent);

        transform.SetParent(parentUI.transform);
        var rect = GetComponent<RectTransform>();
        rect.localScale = new Vector2(1, 1);
        // A top-left pivot makes pos the panel's top-left corner, so the options open down and to
        // the right of it.
        rect.pivot = new Vector2(0f, 1f);
        
        transform.position = pos;

        actionHintBox.gameObject.SetActive(false);
        actionHintText.text = "";

        foreach (var action in parent.InventoryUseActions)
        {
            action.Initiate(parentUI);

            // Each action with a non-empty hint overwrites the text, so the last such action's
            // hint is shown; if none has one the box stays hidden.
            if (action.ActionHint != "")
            {
                actionHintBox.gameObject.SetActive(true);
                actionHintText.text = action.ActionHint;
            }

            var optionButton = Instantiate(optionPrefab).GetComponent<Button>();
            optionButton.GetComponentInChildren<TMP_Text>().text = action.ActionName;
            // Listeners run in the order added, the action's use first and then the parent UI's
            // option-click handling; foreach captures a fresh action per iteration, so each button
            // calls its own action.
            optionButton.onClick.AddListener(() => action.OnUse(parent, parentUI));
            optionButton.onClick.AddListener(() => parentUI.OnOptionClick());
            optionButton.transform.SetParent(fillWithActions, false);

            LayoutRebuilder.ForceRebuildLayoutImmediate(fillWithActions);
        }
    }
}
