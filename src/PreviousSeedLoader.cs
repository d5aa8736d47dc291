/*
 * Remembers the seed of the last game started and offers a button to put it back into the seed
 * input field. When a game load begins the current game seed is written to PlayerPrefs under
 * "lastSeed"; each time this object is enabled the stored seed is read, and the button is enabled
 * with its label, or disabled showing "N / A" when none is stored.
 */
using GALRANIA.Messages;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PreviousSeedLoader : MonoBehaviour
{
    private const string lastSeedKey = "lastSeed";
    private string previousSeed;

    public bool hasPreviousSeed { get; private set; }

    [SerializeField]
    private Button _button;

    [SerializeField]
    private TMP_Text _buttonText;

    [SerializeField]
    private TMP_InputField _inputField;

    private void Start() 
    {
        Messenger.AddListener(LoadEvents.GameLoadBegin, OnGameLoadBegin);
    }

    private void OnGameLoadBegin()
    {
        PlayerPrefs.SetString(lastSeedKey, GameServices.gameLoader.GameParams.gameSeed);
    }

    private void OnEnable() 
    {
        if (PlayerPrefs.HasKey(lastSeedKey))
        {
            previousSeed = PlayerPrefs.GetString(lastSeedKey);
            EnableButton();
        }        
        else 
        {
            DisableButton();
        }
    }

    private void EnableButton()
    {
        _button.interactable = true;
        _buttonText.text = "Reuse last seed";
    }

    private void DisableButton()
    {
        _button.interactable = false;
        _buttonText.text = "N / A";
    }

    public void OnButtonClick()
    {
        _inputField.text = previousSeed;
    }
}
