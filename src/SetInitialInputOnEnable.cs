/*
 * When enabled while at least one joystick is connected, makes target the EventSystem's selected
 * object so controller navigation has a starting point.
 */
using System.Collections;
using System.Collections.Generic;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// When a joystick is connected, selects the target UI element on enable.
public class SetInitialInputOnEnable : MonoBehaviour
{
    public GameObject target;

    void Awake()
    {





    }

    void OnEnable()
    {

        if (ReInput.controllers.joystickCount > 0)
        {
            Debug.Log("Setting selected game object to: " + target);
            StartCoroutine(SetSelected());


        }
    }

    IEnumerator SetSelected()
    {
        // Waits frame by frame until an EventSystem exists, since enabling can happen before one
        // is available.
        while (EventSystem.current == null)
        {
            yield return null;
        }

        EventSystem.current.SetSelectedGameObject(null);
        yield return new WaitForEndOfFrame();
        EventSystem.current.SetSelectedGameObject(target);
    }

    void OnControllerConnected()
    {

    }





}
