using UnityEngine;
using Rewired;
using Rewired.Demos;
using Rewired.ComponentControls.Effects;
using DG.Tweening;

/// <summary>
/// Bobs the camera in a sine pattern while move input is held and eases back to restPosition when
/// idle.
/// </summary>
public class HeadBobCamera : MonoBehaviour
{
    // How fast to get from bobbing position to rest position
    public float transitionSpeed = 20;
    // The speed at which the character moves/the speed at which the headbob moves
    public float bobSpeed = 4.8f;
    // How much the character bobs while walking
    public float bobAmount = 0.05f;
    // The "time" variable, for use with sine/cosine
    private float timer = Mathf.PI / 2;
    // The position that the camera rests on horizontally
    public Vector3 restPosition;
    // "Intermediate" variable to store transform information into the next frame
    Vector3 camPos;
    Rewired.Player rewiredPlayer;
	void Awake()
    {
        camPos = transform.localPosition;
		rewiredPlayer = ReInput.players.GetPlayer(0);
	}

	void Update()
    {
        if (Engine.GameState == GameState.active)
        {
            // Reads raw input, not actual velocity, so bobbing continues while pushing against a
            // wall.
            if (rewiredPlayer.GetAxis("Move Horizontal") != 0 || rewiredPlayer.GetAxis("Move Vertical") != 0)
            {
                // Increment the time by the change in time
                timer += bobSpeed * Time.deltaTime;
                Vector3 newCamPosition = new Vector3(
                    Mathf.Cos(timer) * bobAmount,
                    restPosition.y + Mathf.Abs(Mathf.Sin(timer) * bobAmount),
                    restPosition.z
                );
                camPos = newCamPosition;
            }
            else
            {
                // Restarting at PI/2 makes the next step begin at the top of the sway.
                timer = Mathf.PI / 2;
                Vector3 idleCamPosition = new Vector3(
                    Mathf.Lerp(camPos.x, restPosition.x, transitionSpeed * Time.deltaTime),
                    Mathf.Lerp(camPos.y, restPosition.y, transitionSpeed * Time.deltaTime),
                    Mathf.Lerp(camPos.z, restPosition.z, transitionSpeed * Time.deltaTime)
                );
                camPos = idleCamPosition;
            }
            transform.localPosition = camPos;
            // Just make sure that the timer will never go over (2 * PI)
            if (timer > Mathf.PI * 2)
            {
                timer = 0;
            }
        }

    }
}
