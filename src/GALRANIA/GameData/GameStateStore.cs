/*
 * Keeps named game state variables in four typed lists (string, int, float, bool). The lists are
 * filled from the game state database when the assets-loaded message arrives, or replaced
 * wholesale by Load. Each setter finds a variable by name, sets it and broadcasts the name as a
 * change message; each getter returns the match or null. Save and Load send all four lists through
 * ES3 under the key "gameStateStore", using the nested data class to turn variables into records
 * and back. Every getter and setter reads its list, so none of them may run before the lists are
 * filled.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using GALRANIA.Utils;
using UnityEngine;
using GALRANIA.Messages;

namespace GALRANIA.GameData
{
	/// <summary>
	/// Adds nothing to DatabaseReference; the constructor only passes the ID and name on to the
	/// base.
	/// </summary>
	[Serializable]
	public class BoolVariableReference : DatabaseReference
	{
		public BoolVariableReference(string ID, string name) : base(ID, name)
		{
		}	
	}

	public class GameStateStore : MonoBehaviour, ISaveable 
	{
		/// <summary>
		/// All four lists stay null until OnDatabaseStoreLoaded or Load assigns them.
		/// </summary>
		List<StateVariable<string>>	_stringVariables;
		List<StateVariable<int>>	_intVariables;		
		List<StateVariable<float>>	_floatVariables;
		List<StateVariable<bool>>	_boolVariables;

		void Awake()
		{
			Initialize();
		}

		public void CleanupAndReset()
		{
			// Calls AddListener for the assets-loaded message again, so the lists are reassigned
			// from the database the next time that message is broadcast.
			Initialize();
		}

		void Initialize()
		{
			Messenger.AddListener(LoadEvents.AssetsLoaded, OnDatabaseStoreLoaded);
		}

		void OnDatabaseStoreLoaded()
		{
			// Each call replaces all four list references with whatever the database returns.
			GameStateVariableDatabase db = GameServices.assetCaches.databaseStore.gameStateDatabase;

			_stringVariables	= db.GetStrings();
			_intVariables		= db.GetInts();
			_floatVariables		= db.GetFloats();
			_boolVariables		= db.GetBools();
		}

		#region strings
		/// <summary>
		/// Matching uses exact, case-sensitive Equals, and with duplicate names the first one in
		/// list order wins. An unknown name is ignored and no message is sent; the other setters
		/// follow the same rules.
		/// </summary>
		public void SetString(string name, string value)
		{
			StateVariable<string> v = _stringVariables.Find(x => x.variableName.Equals(name));

			if (v != null)
			{
				v.Set(value);

				Broadcast(v.variableName);
			}
		}

		/// <summary>
		/// Returns null when no variable has this name.
		/// </summary>
		public StateVariable<string> GetString(string name)
		{
			return _stringVariables.Find(x => x.variableName.Equals(name));
		}
		#endregion

		#region bools
		public void SetBool(string name, bool value)
		{
			StateVariable<bool> v = _boolVariables.Find(x => x.variableName.Equals(name));

			if (v != null)
			{
				v.Set(value);

				Broadcast(v.variableName);
			}
		}

		public StateVariable<bool> GetBool(string name)
		{
			return _boolVariables.Find(x => x.variableName.Equals(name));
		}

		/// <summary>
		/// Names come back in list order and repeat if the list holds duplicates.
		/// </summary>
		public List<string> GetBoolFlagNames()
		{
			List<string> names = new List<string>();

			for (int i = 0; i < _boolVariables.Count; i++)
			{
				names.Add(_boolVariables[i].variableName);
			}

			return names;
		}
		#endregion

		#region ints
		public void SetInt(string name, int value)
		{
			StateVariable<int> v = _intVariables.Find(x => x.variableName.Equals(name));

			if (v != null)
			{
				v.Set(value);

				Broadcast(v.variableName);
			}
		}

		public StateVariable<int> GetInt(string name)
		{
			return _intVariables.Find(x => x.variableName.Equals(name));
		}
		#endregion

		#region floats
		public void SetFloat(string name, float value)
		{
			StateVariable<float> v = _floatVariables.Find(x => x.variableName.Equals(name));

			if (v != null)
			{
				v.Set(value);

				Broadcast(v.variableName);
			}
		}

		public StateVariable<float> GetFloat(string name)
		{
			return _floatVariables.Find(x => x.variableName.Equals(name));
		}
		#endregion

		/// <summary>
		/// Only the variable's name is sent, so listeners must read the new value back through a
		/// getter.
		/// </summary>
		void Broadcast(string variableName)
		{
			Messenger.Broadcast<string>(GameEvents.GameVariableChanged, variableName);
		}

		#region Save & Load
		public void Save(string saveFile)
		{
			ES3.Save<GameStateStoreData>("gameStateStore", GameStateStoreData.Create(this), saveFile);
		}

		/// <summary>
		/// Swaps in lists built from the saved records and sends no change messages, so listeners
		/// are not told about the loaded values.
		/// </summary>
		public void Load(string saveFile)
		{
			ES3.Load<GameStateStoreData>("gameStateStore", saveFile).LoadInto(this);
		}

		[System.Serializable]
		public class GameStateStoreData
		{
			public List<StateVariable<string>.StateVariableData<string>> stringVariables;
			public List<StateVariable<int>.StateVariableData<int>> intVariables;
			public List<StateVariable<float>.StateVariableData<float>> floatVariables;
			public List<StateVariable<bool>.StateVariableData<bool>> boolVariables;

			/// <summary>
			/// Cast and ToList copy each store list into a new list of the same variables before
			/// each variable becomes a data record.
			/// </summary>
			public static GameStateStoreData Create(GameStateStore store)
			{
				return new GameStateStoreData()
				{
					stringVariables = GetDataForList<string>(
						store._stringVariables.Cast<StateVariable<string>>().ToList<StateVariable<string>>()),
					intVariables = GetDataForList<int>(
						store._intVariables.Cast<StateVariable<int>>().ToList<StateVariable<int>>()),
					floatVariables = GetDataForList<float>(
						store._floatVariables.Cast<StateVariable<float>>().ToList<StateVariable<float>>()),
					boolVariables = GetDataForList<bool>(
						store._boolVariables.Cast<StateVariable<bool>>().ToList<StateVariable<bool>>())
				};
			}

			public static List<StateVariable<T>.StateVariableData<T>> GetDataForList<T>(List<StateVariable<T>> variables)
			{
				List<StateVariable<T>.StateVariableData<T>> dataList = new List<StateVariable<T>.StateVariableData<T>>();

				for (int i = 0; i < variables.Count; i++)
				{
					dataList.Add(StateVariable<T>.StateVariableData<T>.Create(variables[i]));
				}

				return dataList;
			}

			public static List<StateVariable<T>> GetListFromData<T>(List<StateVariable<T>.StateVariableData<T>> dataList)
			{
				List<StateVariable<T>> variables = new List<StateVariable<T>>();

				for (int i = 0; i < dataList.Count; i++)
				{
					variables.Add(dataList[i].CreateVariableFromData());
				}

				return variables;
			}

			/// <summary>
			/// A list that is null in the saved data makes GetListFromData throw when it reads
			/// Count.
			/// </summary>
			public void LoadInto(GameStateStore store)
			{
				store._stringVariables = GetListFromData<string>(stringVariables);
				store._floatVariables = GetListFromData<float>(floatVariables);
				store._intVariables = GetListFromData<int>(intVariables);
				store._boolVariables = GetListFromData<bool>(boolVariables);
			}
		}
		#endregion	
	}
}
