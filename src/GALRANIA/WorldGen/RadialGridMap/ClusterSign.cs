/*
 * Fills one cluster's signs with room names. ClusterSignsController takes every connected room
 * from a RoomPathCollection except the one named "Core Room", then sorts them by descending
 * priority. It gives the nth highest room to the nth ClusterSign. Each such sign shows the name
 * and turns on its lights and emissives, while signs beyond the room count are turned fully off.
 */
using GALRANIA.Dynamics;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

namespace GALRANIA.WorldGen.RadialGridMap {

    [Serializable]
    public class ClusterSign {

        [SerializeField] private TMP_Text _signText;
        [SerializeField] private List<Light> _lights;
        [SerializeField] private List<EmissiveSwitch> _emissives;

        /// <summary>
        /// Enables the text and every light and emissive, so a sign previously turned off by
        /// DisableSign comes back fully lit.
        /// </summary>
        public void Display(string roomName) {
            _signText.enabled = true;
            _signText.text = roomName;
            foreach(Light light in _lights) {
                light.enabled = true;
            }
            foreach(EmissiveSwitch emissive in _emissives) {
                emissive.TurnOn();
            }
        }

        public void DisableSign() {
            _signText.enabled = false;
            foreach (Light light in _lights) {
                light.enabled = false;
            }
            foreach (EmissiveSwitch emissive in _emissives) {
                emissive.TurnOff();
            }
        }
    }

    public class ClusterSignsController : MonoBehaviour {

        [SerializeField] private List<ClusterSign> _clusterSigns;

        List<PathToRoom> roomsOnSign;
        RoomPathCollection clusterPaths;

        private void Awake() {
            // Created in Awake so that Initialize can append to it; Initialize must run after
            // Awake.
            roomsOnSign = new List<PathToRoom>();
        }

        public void Initialize(RoomPathCollection paths) {
            clusterPaths = paths;

            foreach (PathToRoom path in paths.GetAllConnectedRooms()) {
                // An exact, case-sensitive match, so only a room named exactly "Core Room" is left
                // off.
                if (!path.roomName.Equals("Core Room")) {
                    roomsOnSign.Add(path);
                }
            }

            SortAndDisplay();
        }

        void SortAndDisplay() {
            // For example, with rooms of priority 1, 5 and 3 and four signs, signs 0 to 2 show the
            // priority 5, 3 and 1 rooms and sign 3 is disabled.
            roomsOnSign = roomsOnSign.OrderByDescending(x => x.priority).ToList();
            for (int i = 0; i < _clusterSigns.Count; ++i) {
                if (i < roomsOnSign.Count) {
                    _clusterSigns[i].Display(roomsOnSign[i].roomName);
                } else {
                    _clusterSigns[i].DisableSign();
                }
            }
        }
    }
}
