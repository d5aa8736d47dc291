/*
 * Holds the stat assets, and GetInstances returns a fresh Instantiate copy of each one in list
 * order. Runtime changes therefore go to the copies and not to the assets, and each call returns a
 * new set.
 */
using System.Collections.Generic;
using UnityEngine;

    [CreateAssetMenu(menuName = "CB/GameAssets/Player Stat Database")]
    public class PlayerStatDatabase : ScriptableObject
    {
        [SerializeField]
        private List<PlayerStat> playerStats;

        public List<PlayerStat> GetInstances()
        {
            List<PlayerStat> statInstances = new List<PlayerStat>(playerStats.Count);

            for (int i = 0; i < playerStats.Count; i++)
            {
                PlayerStat statInstance = Instantiate(playerStats[i]);

                statInstances.Add(statInstance);
            }

            return statInstances;
        }
    }
