/*
 * MonoBehaviour exposing the static event table of Messenger through a private property.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GALRANIA.Messages
{
	public sealed class MessengerHelper : MonoBehaviour
	{
		Dictionary<string, Delegate> eventTable
		{
			get
			{
				return Messenger.eventTable;
			}
		}
	}
}
