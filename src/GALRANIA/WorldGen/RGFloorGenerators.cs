/*
 * Serializable settings types for one floor: a grid height range, four direction toggles, and
 * extra space above the ceiling and below the floor. FloorGenerationDirections exposes its toggles
 * read-only and can count or list the enabled directions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

namespace GALRANIA.WorldGen
{
    [Serializable]
    public class FloorGridData
    {
        public float minGridHeight;
        public float maxGridHeight;
    }

    [Serializable]
    public class FloorGenerationDirections
    {
        [SerializeField] private bool _allowUp;
        [SerializeField] private bool _allowRight;
        [SerializeField] private bool _allowDown;
        [SerializeField] private bool _allowLeft;

        public bool allowUp { get { return _allowUp; } }
        public bool allowRight { get { return _allowRight; } }
        public bool allowDown { get { return _allowDown; } }
        public bool allowLeft { get { return _allowLeft; } }

        /// <summary>
        /// Example: with up and left enabled this gives 2, always equal to the length of the list
        /// from GetDirections.
        /// </summary>
        public int allowedDirectionsCount
        {
            get
            {
                int c = 0;
                
                if (_allowUp)
                {
                    c++;
                }

                if (_allowRight)
                {
                    c++;
                }

                if (_allowDown)
                {
                    c++;
                }

                if (_allowLeft)
                {
                    c++;
                }

                return c;
            }
        }

        /// <summary>
        /// Lists in left, up, right, down order, not field order: with up and left enabled it
        /// yields [left, up], and with none enabled an empty list.
        /// </summary>
        public List<GridDirection> GetDirections()
        {
            List<GridDirection> directions = new List<GridDirection>();

            if (_allowLeft)
            {
                directions.Add(GridDirection.left);
            }

            if (_allowUp)
            {
                directions.Add(GridDirection.up);
            }

            if (_allowRight)
            {
                directions.Add(GridDirection.right);
            }

            if (_allowDown)
            {
                directions.Add(GridDirection.down);
            }

            return directions;
        }
    }

    [Serializable]
    public class AdditionalFloorBounds
    {
        public float spaceAboveCeiling;
        public float spaceBelowFloor;
    }
}
