/*
 * Fills a room's prefab slots with patron office instances when the room streams in, and destroys
 * them on unload. OnStreamableEnable asks the map's PatreonOfficeService for one office per slot,
 * keyed by this object's serialized ID. OnOfficesStreamed then parents each instance to its slot,
 * refreshes colliders and fills nameplates, and passes the save key and streaming callbacks on to
 * components inside the offices. officesAreLoaded stops a second load and an unload when nothing
 * is loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GALRANIA.Streaming;
using GALRANIA.SaveLoad;
using GALRANIA.WorldGen;
using Sirenix.OdinInspector;

namespace GALRANIA.Patreon {
	/// <summary>
	/// Kept so UnloadOffices can destroy each spawned instance.
	/// </summary>
	public class LoadedOffice {
		public PatronOffice officeData;
		public GameObject officeInstance;

		public LoadedOffice(PatronOffice officeData, GameObject officeInstance) {
			this.officeData = officeData;
			this.officeInstance = officeInstance;
		}
	}
	
	[RequireComponent(typeof(SerializedIDComponent))]
	public class PatreonOfficeGenerator : MonoBehaviour, IStreamableObject, INeedsDeterministicSaveKey {
		
		[SerializeField]
		private List<Transform> prefabSlots;

		[SerializeField]
		private SerializedIDComponent _serializedID;
		
		private List<string> loadedOfficeIds;
		private List<LoadedOffice> loadedOffices;

		private bool officesAreLoaded;

		private PatreonOfficeService officeService;
		private IStreamableParent parent;

		private string deterministicSaveKey;

		private void Awake() {
			// Capacity matches the slot count, one office per slot.
			loadedOffices = new List<LoadedOffice>(prefabSlots.Count);
		}

		private void Start() {
			// officeService is null until Start runs, and OnStreamableEnable uses it.
			officeService = Engine.world.currentMap.GetMapService<PatreonOfficeService>();
		}

		public void UnloadOffices() {
			if (officesAreLoaded == false) {
				Debug.LogError("Error, cannot unload patreon offices - they are already unloaded.");
				return;
			}

			for (int i = 0; i < loadedOffices.Count; i++) {
				Destroy(loadedOffices[i].officeInstance);
			}
			
			loadedOffices.Clear();
			
			officesAreLoaded = false;
		}
		
		public void OnFirstLoad(IStreamableParent parent) {
			
		}

		public void OnStreamableEnable(IStreamableParent parent) {
			if (officesAreLoaded == true) {
				return;
			}
			
			this.parent = parent;
			
			officeService.LoadOfficesForRoom(_serializedID.id, this.prefabSlots.Count, OnOfficesStreamed);
		}
		
		private void OnOfficesStreamed(List<LoadedOffice> offices) {
			// Offices are matched to slots by index, so the list needs at least as many entries as
			// there are slots.
			for (int i = 0; i < prefabSlots.Count; i++) {
				var instance = offices[i].officeInstance;
				// Passing false keeps the instance's local position, rotation and scale relative
				// to the slot instead of its world pose.
				instance.transform.SetParent(prefabSlots[i], false);

				var colliders = instance.GetComponentsInChildren<Collider>();
				for (int j = 0; j < colliders.Length; j++) {
					// Enabled colliders are switched off and on after the reparent, so physics
					// picks them up again under the new parent.
					if (colliders[j].enabled) {
						colliders[j].enabled = false;
						colliders[j].enabled = true;
					}					
				}

				// Offices flagged manualNameplate keep their own text. The Nameplate is optional,
				// but the ExteriorOfficeLabel is used without a null check, so those prefabs need
				// one.
				if (!offices[i].officeData.manualNameplate) {
					var nameplate = offices[i].officeInstance.GetComponentInChildren<Nameplate>();
				
					if (nameplate != null) {
						nameplate.OverrideText(offices[i].officeData.nameplateName, offices[i].officeData.nameplateRank);
					}
				
					var exteriorOfficeLabel = offices[i].officeInstance.GetComponentInChildren<ExteriorOfficeLabel>();
					exteriorOfficeLabel.SetText(offices[i].officeData.nameplateName, offices[i].officeData.nameplateRank);
				}
				
				loadedOffices.Add(offices[i]);					
			}


			// Runs after every office is placed. The key is injected before OnStreamableEnable so
			// children have it when they enable, and IStreamableDependent children get
			// OnChunkLoaded last.
			for (int i = 0; i < loadedOffices.Count; i++) {
				foreach (var needsMapKey in loadedOffices[i].officeInstance.GetComponentsInChildren<INeedsDeterministicSaveKey>()) {
					needsMapKey.InjectKey(deterministicSaveKey);
				}
				
				foreach (var streamableObject in loadedOffices[i].officeInstance.GetComponentsInChildren<IStreamableObject>()) {
					streamableObject.OnStreamableEnable(parent);
				}
				
				foreach (var streamableObject in loadedOffices[i].officeInstance.GetComponentsInChildren<IStreamableDependent>()) {
					streamableObject.OnChunkLoaded();
				}				
			}

		
			officesAreLoaded = true;
		}
		
		public void OnStreamableDisable() {
			
		}

		/// <summary>
		/// Stored for OnOfficesStreamed to pass on, so it has to arrive before offices stream in.
		/// </summary>
		public void InjectKey(string key) {
			deterministicSaveKey = key;
		}
	}
}
