/*
 * Keeps a pool of patron offices and decides which office IDs spawn in a game. Initialize must run
 * first: it fills the pool from offices allowed to spawn. PrepareToSpawn pulls out the office tied
 * to a saved PlayerPrefs key and filters the rest by the game's lore setting, and
 * RemovePrespawnedOffices drops IDs already placed. GetOfficeIDToSpawn then hands out IDs without
 * repeats, and GetOfficePrefabRefById turns an ID into prefab data, with a fallback prefab for the
 * blank ID or an unknown one.
 */
using System.Collections.Generic;
using UnityEngine;
using GALRANIA.Streaming;
using GALRANIA.SaveLoad;
using GALRANIA.WorldGen;
using Sirenix.OdinInspector;
using System.Linq;

namespace GALRANIA.Patreon {
	/// <summary>
	/// Pairs office data with its prefab reference; officeData is null when the fallback prefab is
	/// used.
	/// </summary>
	public class OfficeToLoad {
		public PatronOffice officeData;
		public GameObjectReference officeReference;

		public OfficeToLoad(PatronOffice officeData, GameObjectReference officeReference) {
			this.officeData = officeData;
			this.officeReference = officeReference;
		}
	}
	
	[CreateAssetMenu(menuName = "CB/Patreon/OfficeDatabase")]
	public class OfficeDatabase : ScriptableObject {

		[SerializeField]
		private GameObjectReference fallbackOfficeRef;

		/// <summary>
		/// Returned when the pool is empty; GetOfficePrefabRefById maps it to the fallback prefab.
		/// </summary>
		public const string blankPrefabId = "-1";

		[SerializeField, FilterSearch]
		private List<PatronOffice> offices;
		
		/// <summary>
		/// Offices that can still be handed out; entries are removed as they are picked, so none
		/// repeats.
		/// </summary>
		private List<PatronOffice> officePool;
		private PatronOffice officeForSpecificKey;
		private bool hasPatronKey;
		private bool patronKeyOfficeHasSpawned;

		public const string officePrefsKey = "patreonOfficeKey";

		public void Initialize(PatronDatabase database) {
			Debug.Log("Initializing Office Database");
						
			officeForSpecificKey = null;
			hasPatronKey = false;
			officePool = new List<PatronOffice>();
			officePool.AddRange(offices.Where(x => x.allowOfficeToSpawn).ToList());
		}

		private void AddOfficeForOfficeKey() {
			var database = GameServices.assetCaches.patronDatabaseStore.patronDatabase;

			var playerKey = PlayerPrefs.GetString(officePrefsKey);
			var patron = database.GetPatronForOfficeKey(playerKey);

			if (patron == null) {
				Debug.LogError($"No patron found for key: {playerKey}");
				return;
			}
			
			// Searched in the pool, so an office that is not allowed to spawn is not found. A
			// found office leaves the pool, so the lore filter skips it and random picks never
			// choose it.
			officeForSpecificKey = officePool.FirstOrDefault(x => x.patron.ID.Equals(patron.id));
			
			if (officeForSpecificKey != null) {
				hasPatronKey = true;
				patronKeyOfficeHasSpawned = false;
				
				Debug.LogWarning("Adding office for saved office key");
				officePool.Remove(officeForSpecificKey);
			} else {
				Debug.LogError($"No office found for key: {playerKey}");
			}
		}

		public void PrepareToSpawn() {
			if (PlayerPrefs.HasKey(officePrefsKey)) {
				AddOfficeForOfficeKey();
			}
			
			bool loreFriendly = Engine.world.gameParams.loreFriendly;

			// Walks backwards so RemoveAt doesn't shift entries not yet checked. Lore-friendly
			// games keep only lore-friendly offices, and other games drop patron-only offices.
			for (int i = officePool.Count - 1; i >= 0; i--) {
				if (loreFriendly) {
					if (!officePool[i].isLoreFriendly) {
						officePool.RemoveAt(i);
					}
				}
				else {
					if (officePool[i].spawnOnlyForPatron) {
						officePool.RemoveAt(i);
					}
				}
			}
		}
		

		public string GetOfficeIDToSpawn() {
			Debug.Log("Getting office ID");
			
			
			// if we have a patron key then spawn the office only once
			if (officePool.Count > 0) {
				// The key office is returned once, ahead of random picks, but only while the pool
				// still has at least one entry.
				if (hasPatronKey && !patronKeyOfficeHasSpawned) {
					patronKeyOfficeHasSpawned = true;
					return officeForSpecificKey.id;
				}
				
				// Integer Random.Range excludes its max, e.g. a pool of 3 picks index 0, 1 or 2;
				// the pick is then removed.
				var randomId = officePool[Random.Range(0, officePool.Count)];
				officePool.Remove(randomId);
				return randomId.id;
			}
			return blankPrefabId;
		}

		public OfficeToLoad GetOfficePrefabRefById(string officeId) {

			// blank, probably used for effect
			if (officeId.Equals(blankPrefabId)) {
				return new OfficeToLoad(null, fallbackOfficeRef);
			}
			
			// Searches the full list, not the pool, so IDs already handed out still resolve.
			for (int i = 0; i < offices.Count; i++) {
				if (offices[i].id.Equals(officeId)) {
					return new OfficeToLoad(offices[i], offices[i].prefabReference);
				}
			}
			
			//default, just return an empty with a warning
			Debug.LogError("Could not find an office with id: " + officeId);
			return new OfficeToLoad(null, this.fallbackOfficeRef);
		}

		/// <summary>
		/// Checks the full list, whether or not the office may spawn or is still in the pool.
		/// </summary>
		public bool PatronHasOffice(Patron p) {
			return this.offices.FirstOrDefault(x => x.patron.ID.Equals(p.id)) != null;
		}

		public void RemovePrespawnedOffices(List<string> officesToRemove) {
			Debug.Log("Removing prespawned offices");
			
			for (int i = 0; i < officesToRemove.Count; i++) {
				// The key office is no longer in the pool, so when it is already placed it is
				// marked as spawned rather than removed.
				if (hasPatronKey && officesToRemove[i].Equals(officeForSpecificKey.id)) {
					Debug.Log("Office for specific key is already spawned, removing");
					patronKeyOfficeHasSpawned = true;
					continue;
				}
				
				var office = this.officePool.FirstOrDefault(x => x.id.Equals(officesToRemove[i]));
				if (office != null) {
					Debug.Log($"Remove prespawned office {officesToRemove[i]}");
					officePool.Remove(office);
				}
			}
		}
	}
}
