/*
 * Flies this object with the keyboard while no UI element is selected: Q and E move it up and
 * down, and Space puts it back at the world origin. Holding the right mouse button turns on mouse
 * look.
 */
using UnityEngine;
using Rewired;
using GALRANIA.Movement;

public class MapNavigator : MonoBehaviour
{
	public Camera cam;

	public MouseLook camLook;

	private bool rightClicked;

	// Use this for initialization
	void Start()
	{
		Rewired.Player input = ReInput.players.GetPlayer(0);
		camLook.Init(input, 0);
	}

	// Update is called once per frame
	void Update()
	{
		if (UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject == null)
		{
			var up = 0.0f;
			if (Input.GetKey(KeyCode.Q))
			{
				up = 1.0f;
			}
			else if (Input.GetKey(KeyCode.E))
			{
				up = -1.0f;
			}

			// Translate works in local space and moves by the raw axis values each frame.
			transform.Translate(new Vector3(Input.GetAxis("Horizontal"), up, Input.GetAxis("Vertical")));

			if (Input.GetKeyDown(KeyCode.Space))
			{
				transform.position = Vector3.zero;
			}
		}

		// Stored in Update and read in LateUpdate, so the look is applied after this frame's
		// movement.
		rightClicked = Input.GetMouseButton(1);
	}

	private void LateUpdate()
	{
		if (rightClicked)
		{
			camLook.Look(this.transform, cam.transform);
		}
	}
}
