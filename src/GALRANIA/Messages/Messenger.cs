using System;
using System.Collections.Generic;

namespace GALRANIA.Messages
{
	public delegate void Callback();
	public delegate void Callback<T>(T arg1);
	public delegate void Callback<T, U>(T arg1, U arg2);

	/// <summary>
	/// Global event bus: each event name holds one multicast delegate of one signature. Adding a
	/// handler twice calls it twice; broadcasting an event nobody listens to and removing a handler
	/// that is not there do nothing. Using another signature under a name that already has
	/// listeners is a programming error and throws.
	/// </summary>
	public static class Messenger
	{
		public static readonly Dictionary<string, Delegate> eventTable = new Dictionary<string, Delegate>();

		public static void AddListener(string eventType, Callback handler) => Add(eventType, handler);
		public static void AddListener<T>(string eventType, Callback<T> handler) => Add(eventType, handler);
		public static void AddListener<T, U>(string eventType, Callback<T, U> handler) => Add(eventType, handler);

		public static void RemoveListener(string eventType, Callback handler) => Remove(eventType, handler);
		public static void RemoveListener<T>(string eventType, Callback<T> handler) => Remove(eventType, handler);
		public static void RemoveListener<T, U>(string eventType, Callback<T, U> handler) => Remove(eventType, handler);

		/// <summary>
		/// The listeners are those registered when the broadcast starts: one that adds or removes
		/// a listener changes only later broadcasts.
		/// </summary>
		public static void Broadcast(string eventType) => Listeners<Callback>(eventType)?.Invoke();
		public static void Broadcast<T>(string eventType, T arg1) => Listeners<Callback<T>>(eventType)?.Invoke(arg1);
		public static void Broadcast<T, U>(string eventType, T arg1, U arg2) => Listeners<Callback<T, U>>(eventType)?.Invoke(arg1, arg2);

		/// <summary>
		/// Forgets every listener; Engine calls it before the menu reloads so that the handlers
		/// registered again afterwards are not added twice.
		/// </summary>
		public static void Cleanup()
		{
			eventTable.Clear();
		}

		private static void Add(string eventType, Delegate handler)
		{
			eventTable.TryGetValue(eventType, out Delegate listeners);
			CheckSignature(eventType, listeners, handler.GetType());
			eventTable[eventType] = Delegate.Combine(listeners, handler);
		}

		private static void Remove(string eventType, Delegate handler)
		{
			if (!eventTable.TryGetValue(eventType, out Delegate listeners))
			{
				return;
			}
			CheckSignature(eventType, listeners, handler.GetType());
			Delegate rest = Delegate.Remove(listeners, handler);
			if (rest == null)
			{
				eventTable.Remove(eventType);
			}
			else
			{
				eventTable[eventType] = rest;
			}
		}

		private static D Listeners<D>(string eventType) where D : Delegate
		{
			if (!eventTable.TryGetValue(eventType, out Delegate listeners))
			{
				return null;
			}
			CheckSignature(eventType, listeners, typeof(D));
			return (D)listeners;
		}

		private static void CheckSignature(string eventType, Delegate listeners, Type type)
		{
			if (listeners != null && listeners.GetType() != type)
			{
				throw new InvalidOperationException($"Messenger: event \"{eventType}\" has listeners of type {listeners.GetType()}, not {type}.");
			}
		}
	}
}
