/*
 * Reads the custom-game form, fills in defaults for blank fields and hands a GameParams built from
 * the name, the seed and the lore-friendly toggle to the game loader. Going back clears both
 * inputs, hides the form and broadcasts MenuItemClosed so MainMenu restores its buttons.
 */
using TMPro;
using UnityEngine;
using GALRANIA.Utils;
using GALRANIA.Messages;
using UnityEngine.UI;

public class CustomGame : MonoBehaviour
{
    public TMP_InputField playerNameInput;
    public TMP_InputField mapSeedInput;
    public Toggle loreFriendlyToggle;
    public TMP_Text loreFriendlyText;

    private void Awake()
    {
        loreFriendlyToggle.onValueChanged.AddListener(OnLoreFriendlyToggle);
        // The note starts hidden whatever the toggle's initial state; after that
        // OnLoreFriendlyToggle shows it only while the toggle is off.
        loreFriendlyText.gameObject.SetActive(false);
    }

    public void PlayButtonClicked()
    {
        string playerName = playerNameInput.text;
        string mapSeed = mapSeedInput.text;

        // The name is trimmed only for this emptiness test, so a name of spaces gets the fixed
        // default while a padded name keeps its spaces; the seed is not trimmed, so a space-only
        // seed is kept as entered.
        if (playerName.Trim().Length == 0)
            playerName = "D9341";

        if (mapSeed.Length == 0)
            mapSeed = Utilities.GetRandomSeed();

        Debug.Log("Creating custom game.");
        Debug.Log("Player name: " + playerName);
        Debug.Log("Map Seed: " + mapSeed);

        GameParams gameParams = new GameParams(playerName, mapSeed, loreFriendlyToggle.isOn);
            
        GameServices.gameLoader.CreateNewGame(gameParams);
    }



    public void GoBackButtonClicked()
    {
        playerNameInput.text = "";
        mapSeedInput.text = "";
        gameObject.SetActive(false);
        Messenger.Broadcast(UIEvents.MenuItemClosed);
    }


    private void OnLoreFriendlyToggle(bool toggle)
    {
        loreFriendlyText.gameObject.SetActive(!toggle);
    }

   
}
