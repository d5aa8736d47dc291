/*
 * Shows a mask image while the console is open, only in built players; in the editor it stays
 * disabled from Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using GALRANIA.Messages;

public class ConsoleMask : MonoBehaviour
{
    [SerializeField] private Image _consoleMask;

    void Awake()
    {
        Messenger.AddListener<bool>(UIEvents.OnConsoleStateChange, new Callback<bool>(OnConsoleActivate));
        _consoleMask.enabled = false;
    }

    void OnConsoleActivate(bool isActive)
    {
        if (!Application.isEditor)
        {
            _consoleMask.enabled = isActive;
        }
    }
}
