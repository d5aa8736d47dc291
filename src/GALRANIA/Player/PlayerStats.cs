/*
 * Gives the player a set of named stats built from the database copies. Initialize must be called
 * first; after that each method looks up a stat by exact name (the first match wins) and forwards
 * to it. Adding and removing modifiers and adding listeners log an error for an unknown name and
 * do nothing else.
 */
using System.Collections.Generic;
using UnityEngine;
using GALRANIA;

    public class PlayerStats : MonoBehaviour
    {
        [SerializeField]
        private PlayerStatDatabase _statDatabase;

        private List<PlayerStat> playerStats;

        public void Initialize()
        {
            playerStats = _statDatabase.GetInstances();

            for (int i = 0; i < playerStats.Count; i++)
            {
                // Each copy needs its modifier lists created before any modifier can be added.
                playerStats[i].Initialize();
            }
        }

        public float GetStat(string statName)
        {
            return playerStats.Find(x => x.statName.Equals(statName)).amount;
        }

        public void AddStatModifier(string statName, FloatModifier statModifier)
        {
            PlayerStat stat = playerStats.Find(x => x.statName.Equals(statName));
            if (stat == null)
            {
                Debug.LogError("Error, stat: " + statName + " does not exist.");
                return;
            }
            stat.AddModifier(statModifier);
        }

        public void RemoveStatModifier(string statName, FloatModifier statModifier)
        {
            PlayerStat stat = playerStats.Find(x => x.statName.Equals(statName));
            if (stat == null)
            {
                Debug.LogError("Error, stat: " + statName + " does not exist.");
                return;
            }
            stat.RemoveModifier(statModifier);
        }

        public void AddStatListener(string statName, OnStatChange action)
        {
            PlayerStat stat = playerStats.Find(x => x.statName.Equals(statName));
            if(stat == null)
            {
                Debug.LogError("Error, stat: " + statName + " does not exist.");
                return;
            }
            // Uses +=, so several listeners can share one stat; they are called after the
            // PlayerStatChanged broadcast on every recompute.
            stat.changeAction += action;
        }
    }
