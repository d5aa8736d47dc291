using GALRANIA.Messages;
using UnityEngine;

/// <summary>
/// Shows a crouch icon that follows the player's stance through the PlayerStanceChanged message.
/// </summary>
public class PlayerStatusIcons : MonoBehaviour
{
    /// <summary>
    /// Image to show when player is crouching.
    /// </summary>
    public GameObject crouchImage;


    // Use this for initialization
    void Awake()
    {
        AddMessageListeners();

        //the player starts off standing.
        crouchImage.SetActive(false);
    }

    private void AddMessageListeners()
    {
        //Attach to player stance change event
        Messenger.AddListener(GameEvents.PlayerStanceChanged, OnPlayerStanceChange);
    }


    private void OnPlayerStanceChange()
    {
        //the crouch image will be showing if the player is in crouch form.
        crouchImage.SetActive (Engine.player.Mover.isCrouching);
    }
}
