// Stand-in for the Discord RPC wrapper (global DiscordRpc): no network; it keeps the presence it is given and greets with a local user.
using System;

public static class DiscordRpc
{
    public delegate void ReadyCallback(ref DiscordUser connectedUser);

    public delegate void DisconnectedCallback(int errorCode, string message);

    public delegate void ErrorCallback(int errorCode, string message);

    public delegate void JoinCallback(string secret);

    public delegate void SpectateCallback(string secret);

    public delegate void RequestCallback(ref JoinRequest request);

    public struct EventHandlers
    {
        public ReadyCallback readyCallback;
        public DisconnectedCallback disconnectedCallback;
        public ErrorCallback errorCallback;
        public JoinCallback joinCallback;
        public SpectateCallback spectateCallback;
        public RequestCallback requestCallback;
    }

    public struct DiscordUser
    {
        public string username;
    }

    public struct JoinRequest
    {
    }

    public class RichPresence
    {
        public string state;
        public string details;
        public long startTimestamp;

        internal RichPresence Copy()
        {
            return (RichPresence)MemberwiseClone();
        }
    }

    private static EventHandlers? handlers;

    private static bool readyPending;

    /// <summary>
    /// A copy of the last presence given while initialized; null before and after Shutdown.
    /// </summary>
    public static RichPresence currentPresence { get; private set; }

    public static void Initialize(string applicationId, ref EventHandlers eventHandlers, bool autoRegister, string optionalSteamId)
    {
        handlers = eventHandlers;
        readyPending = true;
    }

    public static void RunCallbacks()
    {
        if (readyPending && handlers.HasValue)
        {
            readyPending = false;
            var user = new DiscordUser { username = Environment.UserName };
            handlers.Value.readyCallback?.Invoke(ref user);
        }
    }

    public static void UpdatePresence(RichPresence presence)
    {
        if (handlers.HasValue)
        {
            currentPresence = presence?.Copy();
        }
    }

    public static void Shutdown()
    {
        handlers = null;
        readyPending = false;
        currentPresence = null;
    }
}
