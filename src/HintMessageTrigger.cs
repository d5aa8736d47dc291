/*
 * Shows a tutorial hint the first time an object on a chosen layer enters a trigger, and saves
 * that under an id-based key so the hint is not shown again after reload.
 */
using UnityEngine;
using GALRANIA.Streaming;

[RequireComponent(typeof(SerializedIDComponent))]
public class HintMessageTrigger : SimpleStreamableObject
{
	[SerializeField]
	private SerializedIDComponent _id;

	[SerializeField]
	private HintMessageReference _hintMessage;

	[SerializeField]
	private LayerMask _triggerTargetLayers;

	[SerializeField]
	private EventTrigger _triggerTarget;

	private bool _hasBeenTriggered;

	private string SAVE_KEY => "HintMessageTrigger_" + _id.id + "_hasBeenTriggered";

	/// <summary>
	/// The flag is loaded before subscribing, defaulting to its current value; OnStreamableDisable
	/// unsubscribes the same handler.
	/// </summary>
	public override void OnChunkLoaded()
	{
		// Get if this has been triggered before
		_hasBeenTriggered =  GameServices.gameSaver.cachedFile.Load<bool>(SAVE_KEY, _hasBeenTriggered);
		// Start listening for the trigger
		_triggerTarget.onEnterTrigger += HandleEnter;
	}

	public override void OnStreamableDisable()
	{
		// Stop listening for the trigger
		_triggerTarget.onEnterTrigger -= HandleEnter;
	}

	void HandleEnter(Collider other)
	{
		// The layer test checks the collider's layer bit: a collider on layer 8 gives 256, which
		// passes only if bit 256 is set in the mask.
		if (!_hasBeenTriggered && (_triggerTargetLayers & (1 << other.gameObject.layer)) == (1 << other.gameObject.layer))
		{
			DisplayTutorialHint();
		}
	}

	void DisplayTutorialHint()
	{
		HintMessageData message = GameServices.assetCaches.databaseStore.hintMessageDatabase.GetMessage(_hintMessage);
		GameServices.ui.hud.hintDisplay.DisplayMessage(message);
		_hasBeenTriggered = true;
		// Cache the has been triggered value
		GameServices.gameSaver.cachedFile.Save<bool>(SAVE_KEY, _hasBeenTriggered);
	}
}
