/*
 * Lets a player enter an office key and keeps a valid one saved in PlayerPrefs under
 * "patreonOfficeKey". On start it waits until the game's asset caches finish initializing, then
 * re-checks any saved key. CheckKey looks the key up in the patron database and then the office
 * database, writes a coloured status message, and saves the key only when both lookups succeed;
 * otherwise it deletes any saved key.
 */
using System.Collections.Generic;
using GALRANIA.Messages;
using GALRANIA.Patreon;
using UnityEngine;
using UnityEngine.UI;
using MEC;
using TMPro;

public class OfficeKeySaver : MonoBehaviour
{
#region Variables
    [SerializeField] private TMP_InputField _keyInput;
    [SerializeField] private TMP_Text _savedOfficeText;
    private Color _defaultSavedTextColor;
    private bool validOfficeLinked;
#endregion

#region Properties
    private PatronDatabase _database;
    /// <summary>
    /// Fetched on first use and cached; a null result is not cached, so the lookup is repeated on
    /// the next access.
    /// </summary>
    private PatronDatabase patronDatabase
    {
        get 
        {
            if (_database == null)
            {
                _database = GameServices.assetCaches.patronDatabaseStore.patronDatabase;
            }
            return _database;
        }
    }
    private OfficeDatabase _oDatabase;
    private OfficeDatabase officeDatabase
    {
        get 
        {
            if (_oDatabase == null)
            {
                _oDatabase = GameServices.assetCaches.patronDatabaseStore.officeDatabase;
            }
            return _oDatabase;
        }
    }
#endregion

#region Methods
    // Start is called before the first frame update
    void Start()
    {
        Timing.RunCoroutine(_WaitToInitialize());
    }

    private IEnumerator<float> _WaitToInitialize()
    {	
        // Checks once per frame until the asset caches report they are initialized, since the key
        // check reads its databases from them.
        while (!GameServices.assetCaches.isInitialized)
		{
			yield return Timing.WaitForOneFrame;
		}
        // Captured here so a later successful check can restore the normal colour after a red or
        // yellow message.
        _defaultSavedTextColor = _savedOfficeText.color;
        if (PlayerPrefs.HasKey("patreonOfficeKey"))
        {
            _keyInput.text = PlayerPrefs.GetString("patreonOfficeKey", "");
            CheckKey();
        }
        else 
        {
            _savedOfficeText.text = "";
        }
    }
    public void CheckKey()
    {
        string inputKey = _keyInput.text;
        Debug.Log("checking key");
        Patron p = patronDatabase.GetPatronForOfficeKey(inputKey);
        if (p != null) // found patron
        {
            Debug.Log("Found patron for key");
            if (officeDatabase.PatronHasOffice(p))
            {
                // Shows preferredName when it is non-empty, otherwise name.
                _savedOfficeText.text = "Office will be loaded for: " + (p.preferredName.Length > 0 ? p.preferredName : p.name);
                _savedOfficeText.color = _defaultSavedTextColor;
                OnOfficeLink(inputKey);
            }
            else 
            {
                _savedOfficeText.text = "Warning, no valid office found for that key.";
                _savedOfficeText.color = Color.yellow;
                OnOfficeUnlink();
            }
        }
        else 
        {
            Debug.Log("No patron for key");
            _savedOfficeText.text = "Invalid key specified. Please try again.";
            _savedOfficeText.color = Color.red;
            OnOfficeUnlink();
        }
    }
    

    private void OnOfficeUnlink()
    {
        validOfficeLinked = false;
        PlayerPrefs.DeleteKey("patreonOfficeKey");
        PlayerPrefs.Save();
    }

    private void OnOfficeLink(string officeKey)
    {
        Debug.Log("Linking office key");
        validOfficeLinked = true;
        PlayerPrefs.SetString("patreonOfficeKey", officeKey);
        PlayerPrefs.Save();
    }
#endregion
}
