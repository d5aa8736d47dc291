using System;
using GALRANIA.Messages;
using UnityEngine;

namespace GALRANIA.Integration.Discord
{
	/// <summary>
	/// Shows the game's state as Discord rich presence: the menu, loading, the room the player is
	/// in and death. Discord's join, spectate and join-request callbacks are passed on as the
	/// inspector events.
	/// </summary>
	public class DiscordController : MonoBehaviour
	{
		[SerializeField]
		private string _applicationId;

		[SerializeField]
		private string _optionalSteamId;

		public DiscordJoinEvent onJoin;
		public DiscordSpectateEvent onSpectate;
		public DiscordJoinRequestEvent onJoinRequest;

		private readonly DiscordRpc.RichPresence presence = new DiscordRpc.RichPresence();

		/// <summary>
		/// Kept in a field so the delegates live as long as the connection that calls them.
		/// </summary>
		private DiscordRpc.EventHandlers handlers;

		private bool initialized;

		/// <summary>
		/// Start rather than Awake, so an Engine copy that destroys itself in Awake never connects.
		/// </summary>
		private void Start()
		{
			if (string.IsNullOrEmpty(_applicationId))
			{
				Debug.LogWarning("Discord: no application id set, rich presence is off");
				return;
			}

			handlers = new DiscordRpc.EventHandlers();
			handlers.readyCallback = OnReady;
			handlers.disconnectedCallback = OnDisconnected;
			handlers.errorCallback = OnError;
			handlers.joinCallback = secret => onJoin?.Invoke(secret);
			handlers.spectateCallback = secret => onSpectate?.Invoke(secret);
			handlers.requestCallback = OnJoinRequest;
			DiscordRpc.Initialize(_applicationId, ref handlers, true, _optionalSteamId);
			initialized = true;

			CleanupAndReset();
		}

		private void Update()
		{
			if (initialized)
			{
				DiscordRpc.RunCallbacks();
			}
		}

		private void OnApplicationQuit()
		{
			Shutdown();
		}

		private void OnDestroy()
		{
			Shutdown();
		}

		/// <summary>
		/// Called on every return to the menu, after the messenger was cleared, so the listeners
		/// are added again.
		/// </summary>
		public void CleanupAndReset()
		{
			if (!initialized)
			{
				return;
			}

			RemoveListeners();
			AddListeners();

			presence.startTimestamp = 0;
			SetPresence("In the main menu", null);
		}

		private void AddListeners()
		{
			Messenger.AddListener(LoadEvents.GameLoadBegin, OnGameLoadBegin);
			Messenger.AddListener(LoadEvents.PlayerPressedStart, OnPlayerPressedStart);
			Messenger.AddListener<RoomPrefab>(GameEvents.PlayerRoomChanged, OnPlayerRoomChanged);
			Messenger.AddListener<AttackerData>(GameEvents.PLAYER_DEAD, OnPlayerDeath);
		}

		private void RemoveListeners()
		{
			Messenger.RemoveListener(LoadEvents.GameLoadBegin, OnGameLoadBegin);
			Messenger.RemoveListener(LoadEvents.PlayerPressedStart, OnPlayerPressedStart);
			Messenger.RemoveListener<RoomPrefab>(GameEvents.PlayerRoomChanged, OnPlayerRoomChanged);
			Messenger.RemoveListener<AttackerData>(GameEvents.PLAYER_DEAD, OnPlayerDeath);
		}

		private void OnGameLoadBegin()
		{
			SetPresence("Loading the facility", null);
		}

		/// <summary>
		/// Discord counts the elapsed time from the start timestamp, in Unix seconds. The room the
		/// player was placed in while loading stays shown.
		/// </summary>
		private void OnPlayerPressedStart()
		{
			presence.startTimestamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			SetPresence("In the facility", presence.state);
		}

		private void OnPlayerRoomChanged(RoomPrefab room)
		{
			SetPresence(presence.details, room.locationName);
		}

		private void OnPlayerDeath(AttackerData attackerData)
		{
			SetPresence("Dead", presence.state);
		}

		private void SetPresence(string details, string state)
		{
			presence.details = details;
			presence.state = state;
			DiscordRpc.UpdatePresence(presence);
		}

		private void OnReady(ref DiscordRpc.DiscordUser connectedUser)
		{
			Debug.Log("Discord: connected to " + connectedUser.username);
		}

		private void OnDisconnected(int errorCode, string message)
		{
			Debug.LogWarning("Discord: disconnected (" + errorCode + ": " + message + ")");
		}

		private void OnError(int errorCode, string message)
		{
			Debug.LogWarning("Discord: error (" + errorCode + ": " + message + ")");
		}

		private void OnJoinRequest(ref DiscordRpc.JoinRequest request)
		{
			onJoinRequest?.Invoke(request);
		}

		private void Shutdown()
		{
			if (!initialized)
			{
				return;
			}

			RemoveListeners();
			DiscordRpc.Shutdown();
			initialized = false;
		}
	}
}
