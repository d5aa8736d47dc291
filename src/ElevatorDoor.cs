/*
 * A Door subclass that adds nothing and uses all base behavior.
 */
using GALRANIA.Audio;
using GALRANIA.Streaming;
using MEC;
using UnityEngine;

public class ElevatorDoor : Door
{
}
