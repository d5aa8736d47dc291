/*
 * Declares an empty serializable class with no members.
 */
using System;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Networking;
using MEC;
using UnityEngine.Serialization;

namespace GALRANIA.Patreon {
	[Serializable]
	[ExecuteInEditMode]
	public class PatreonConnector {
		
	}
}
