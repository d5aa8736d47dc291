/*
 * Declares serializable UnityEvent subclasses carrying a string or a Discord join request for
 * Discord join, spectate and join-request callbacks.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace GALRANIA.Integration.Discord
{
	[Serializable] public class DiscordJoinEvent : UnityEvent<string> {}

	[Serializable] public class DiscordSpectateEvent : UnityEvent<string> {}
	[Serializable] public class DiscordJoinRequestEvent : UnityEvent<DiscordRpc.JoinRequest> {}
}
