/*
 * Shows a security camera's feed on a screen mesh, but only while the player is in the room this
 * screen belongs to. The room comes from a PrecombineLoader parent on enable. Room-change messages
 * switch the camera's rendering and the mesh's visibility together. Initialization builds an
 * emissive copy of the base material and binds it to the camera buffer. It runs at chunk load if a
 * game is already in progress, and otherwise one frame after the map finishes loading. Each
 * render-begin callback from the camera rebinds the material while the player is in the room.
 */
using System.Collections.Generic;
using GALRANIA;
using GALRANIA.Messages;
using GALRANIA.Streaming;
using MEC;
using UnityEngine;

public class CameraScreen : SimpleStreamableObject
{
	public SecurityCamera targetCamera;

	public MeshRenderer screenMesh;

	public Material baseMaterial;

	/// <summary>
	/// A per-instance copy of baseMaterial with emission on. CreateMaterial creates it and
	/// OnDestroy destroys it.
	/// </summary>
	private Material renderedMaterial;

	/// <summary>
	/// Set only when the streaming parent is a PrecombineLoader. If it stays null,
	/// PlayerIsInThisRoom returns false, because the room it finds must be non-null to match.
	/// </summary>
	private RoomPrefab thisRoom;

	/// <summary>
	/// True when Initialize ran directly from OnChunkLoaded. In that case no MapLoadComplete
	/// listener was added, so disable has none to remove.
	/// </summary>
	private bool initializedAfterMapLoad;

	private bool initialized;

	public void TurnOn()
	{
		screenMesh.enabled = true;
	}

	public void TurnOff()
	{
		screenMesh.enabled = false;
	}

	public override void OnStreamableEnable(IStreamableParent parent)
	{
		Messenger.AddListener<RoomPrefab>(GameEvents.PlayerRoomChanged, OnPlayerRoomChange);
		if (parent is PrecombineLoader)
		{
			thisRoom = (parent as PrecombineLoader).thisRoom;
		}
		if (targetCamera != null)
		{
			targetCamera.onCameraRenderBegin += OnCameraRenderBegin;
		}
	}

	public override void OnStreamableDisable()
	{
		Messenger.RemoveListener<RoomPrefab>(GameEvents.PlayerRoomChanged, OnPlayerRoomChange);
		if (targetCamera != null)
		{
			targetCamera.onCameraRenderBegin -= OnCameraRenderBegin;
		}
		if (!initializedAfterMapLoad)
		{
			Messenger.RemoveListener(LoadEvents.MapLoadComplete, OnMapLoadComplete);
		}
	}

	private void OnDestroy()
	{
		if (renderedMaterial != null)
		{
			Object.Destroy(renderedMaterial);
		}
	}

	private void OnPlayerRoomChange(RoomPrefab room)
	{
		if (targetCamera == null)
		{
			return;
		}
		// Until Initialize has set initialized, this branch is never taken, so room changes turn
		// rendering and the mesh off even for this room.
		if (room == thisRoom && initialized)
		{
			targetCamera.EnableCameraRendering();
			TurnOn();
		}
		else
		{
			targetCamera.DisableCameraRendering();
			TurnOff();
		}
	}

	private void OnCameraRenderBegin()
	{
		if (PlayerIsInThisRoom())
		{
			// A render that arrives before a material exists creates one here. Later renders only
			// rebind the existing material through the camera buffer.
			if (renderedMaterial == null)
			{
				CreateMaterial();
			}
			else
			{
				screenMesh.material = targetCamera.GetCameraBuffer(renderedMaterial);
			}
			TurnOn();
		}
	}

	public override void OnChunkLoaded()
	{
		if (Engine.GameInProgress)
		{
			Initialize();
			initializedAfterMapLoad = true;
		}
		else
		{
			Messenger.AddListener(LoadEvents.MapLoadComplete, OnMapLoadComplete);
		}
	}

	private void OnMapLoadComplete()
	{
		Timing.RunCoroutine(_InitializeAsync());
	}

	private IEnumerator<float> _InitializeAsync()
	{
		// In MEC, yielding negative infinity waits one frame, so Initialize runs on the frame
		// after the load message.
		yield return float.NegativeInfinity;
		Initialize();
	}

	private void Initialize()
	{
		if (targetCamera != null)
		{
			CreateMaterial();
			// The mesh is not turned on here. OnCameraRenderBegin turns it on when the camera
			// reports a render.
			if (PlayerIsInThisRoom())
			{
				targetCamera.EnableCameraRendering();
			}
			else
			{
				TurnOff();
			}
		}
		else
		{
			TurnOff();
		}
		initialized = true;
	}

	private bool PlayerIsInThisRoom()
	{
		RoomPrefab component = Engine.world.currentMap.GetPlayerLocationService().playerLocation.root.GetComponent<RoomPrefab>();
		if (component != null && component == thisRoom)
		{
			return true;
		}
		return false;
	}

	private void CreateMaterial()
	{
		renderedMaterial = new Material(baseMaterial);
		renderedMaterial.EnableKeyword("_EMISSION");
		// Color.white times 1.25 gives 1.25 in every channel, alpha included.
		renderedMaterial.SetColor("_EmissionColor", Color.white * 1.25f);
		screenMesh.material = targetCamera.GetCameraBuffer(renderedMaterial);
	}
}
