/*
 * Turns per-direction lists of room paths into visible wayfinding signs.
 * RoomDirectionsSignController hides its signs on Awake, then Initialize walks each grid direction
 * in a RoomPathCollection, maps that direction onto the sign that faces it once the room's
 * rotation is applied, activates that sign and hands it the path. Each ConnectedRoomsSign keeps
 * every path it has received, re-sorts them by priority on each addition and writes path length
 * and room name into a fixed set of text slots, hiding slots it has no path for.
 * SignTextComponents is one such slot, a pair of texts switched on and off together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using GALRANIA;
using GALRANIA.WorldGen;

#pragma warning disable 0162

namespace GALRANIA.WorldGen
{
    [Serializable]
    public class SignTextComponents
    {
        [SerializeField] private TMP_Text _numberText;
        [SerializeField] private TMP_Text _roomNameText;

        public TMP_Text numberText => _numberText;
        public TMP_Text roomNameText => _roomNameText;

        /// <summary>
        /// Toggles the texts' enabled flags rather than their GameObjects, so a hidden slot stays
        /// in the hierarchy and keeps its last text.
        /// </summary>
        public void SetActive(bool isActive)
        {
            _numberText.enabled = isActive;
            _roomNameText.enabled = isActive;
        }
    }
    public class ConnectedRoomsSign : MonoBehaviour
    {
        [SerializeField] private List<PathToRoom> roomsOnSign;
        [SerializeField] private List<SignTextComponents> _components;

        /// <summary>
        /// Starts each sign with an empty list and every slot hidden, so only slots later filled by
        /// SortAndDisplay become visible.
        /// </summary>
        private void Awake()
        {
            roomsOnSign = new List<PathToRoom>();
            for (int i = 0; i < _components.Count; i++)
            {
                _components[i].SetActive(false);
            }
        }

        public void AddRoom(PathToRoom room)
        {
            roomsOnSign.Add(room);
            SortAndDisplay();
        }

        /// <summary>
        /// Rebuilds the whole display on each AddRoom: the highest priority takes slot 0, and paths
        /// beyond the slot count are kept but not shown. Example: three slots and paths with
        /// priorities 2, 7, 5, 1 show 7, 5 and 2 and leave 1 off; with only two paths the third
        /// slot is hidden again.
        /// </summary>
        private void SortAndDisplay()
        {
            // OrderByDescending is a stable sort, so paths with equal priority keep the order in
            // which they were added.
            roomsOnSign = roomsOnSign.OrderByDescending(x => x.priority).ToList();
            for (int i = 0; i < roomsOnSign.Count; i++)
            {
                if (_components.Count > i)
                {
                    _components[i].numberText.text = roomsOnSign[i].pathLength.ToString();
                    _components[i].roomNameText.text = roomsOnSign[i].roomName;
                    _components[i].SetActive(true);
                }
            }

            if (roomsOnSign.Count < _components.Count)
            {
                for (int i = roomsOnSign.Count; i < _components.Count; i++)
                {
                    _components[i].SetActive(false);
                }
            }
        }
    }
    
    public class RoomDirectionsSignController : MonoBehaviour
    {
        [SerializeField] private bool _hasTopSign;
        [SerializeField] private ConnectedRoomsSign topSign;
        
        [SerializeField] private bool _hasRightSign;
        [SerializeField] private ConnectedRoomsSign rightSign;
        
        [SerializeField] private bool _hasBottomSign;
        [SerializeField] private ConnectedRoomsSign bottomSign;
        
        [SerializeField] private bool _hasLeftSign;
        [SerializeField] private ConnectedRoomsSign leftSign;

        private void Awake()
        {
            HideAllSigns();
        }

        /// <summary>
        /// Every path is routed by the direction key it is stored under; several paths in one
        /// direction pile onto the same sign, and direction values other than up, right, down and
        /// left are skipped by the switch.
        /// </summary>
        public void Initialize(RoomPathCollection pathCollection, RotateAngle rotateAngle)
        {
            List<GridDirection> directions = new List<GridDirection>(pathCollection.pathMap.Keys);
            List<PathToRoom> thesePaths = new List<PathToRoom>();
            for (int i = 0; i < directions.Count; i++)
            {
                thesePaths = pathCollection.pathMap[directions[i]];
                for (int j = 0; j < thesePaths.Count; j++)
                {
                    GridDirection checkDir = directions[i];
                    PathToRoom checkPath = thesePaths[j];
                    switch (checkDir)
                    {
                        case GridDirection.up:
                            EnableSign(GetSignForTop(rotateAngle), checkPath);
                            break;
                        case GridDirection.right:
                            EnableSign(GetSignForRight(rotateAngle), checkPath);
                            break;
                        case GridDirection.down:
                            EnableSign(GetSignForBottom(rotateAngle), checkPath);
                            break;
                        case GridDirection.left:
                            EnableSign(GetSignForLeft(rotateAngle), checkPath);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Only signs whose has-flag is set are deactivated; a sign whose flag is clear is left as
        /// it is.
        /// </summary>
        private void HideAllSigns()
        {
            if (_hasTopSign)
            {
                topSign.gameObject.SetActive(false);
            }

            if (_hasRightSign)
            {
                rightSign.gameObject.SetActive(false);
            }
            
            if (_hasBottomSign)
            {
                bottomSign.gameObject.SetActive(false);
            }
            
            if (_hasLeftSign)
            {
                leftSign.gameObject.SetActive(false);
            }
        }
        
        /// <summary>
        /// Each rotation step moves a world direction one sign counter-clockwise around the room:
        /// at deg90 up is shown on the left sign, at deg180 on the bottom sign and at deg270 on the
        /// right sign. The three other lookups follow the same cycle, and an unlisted angle falls
        /// back to the unrotated sign.
        /// </summary>
        private ConnectedRoomsSign GetSignForTop(RotateAngle angle)
        {
            switch (angle)
            {
                case RotateAngle.deg0:
                    return topSign;
                case RotateAngle.deg90:
                    return leftSign;
                case RotateAngle.deg180:
                    return bottomSign;
                case RotateAngle.deg270:
                    return rightSign;
            }

            return topSign;
        }
        
        private ConnectedRoomsSign GetSignForRight(RotateAngle angle)
        {
            switch (angle)
            {
                case RotateAngle.deg0:
                    return rightSign;
                case RotateAngle.deg90:
                    return topSign;
                case RotateAngle.deg180:
                    return leftSign;
                case RotateAngle.deg270:
                    return bottomSign;
            }

            return rightSign;
        }
        
        private ConnectedRoomsSign GetSignForBottom(RotateAngle angle)
        {
            switch (angle)
            {
                case RotateAngle.deg0:
                    return bottomSign;
                case RotateAngle.deg90:
                    return rightSign;
                case RotateAngle.deg180:
                    return topSign;
                case RotateAngle.deg270:
                    return leftSign;
            }

            return bottomSign;
        }
        
        private ConnectedRoomsSign GetSignForLeft(RotateAngle angle)
        {
            switch (angle)
            {
                case RotateAngle.deg0:
                    return leftSign;
                case RotateAngle.deg90:
                    return bottomSign;
                case RotateAngle.deg180:
                    return rightSign;
                case RotateAngle.deg270:
                    return topSign;
            }

            return leftSign;
        }

        /// <summary>
        /// Activates the sign before adding the path, so a sign reached by several paths is
        /// switched on once and then only gains entries.
        /// </summary>
        private void EnableSign(ConnectedRoomsSign sign, PathToRoom path)
        {
            sign.gameObject.SetActive(true);
            sign.AddRoom(path);
        }
    }
}
