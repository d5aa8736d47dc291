/*
 * Declares a Unity component whose Start and Update hooks run no code.
 */
using UnityEngine;

public class SCP173TeleportScares : MonoBehaviour
{
	void Start()
	{
		
	}

	void Update()
	{
		
	}
}
