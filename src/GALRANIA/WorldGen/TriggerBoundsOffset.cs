/*
 * Holds heights above and below the floor, each defaulting to 15.
 */
using UnityEngine;
namespace GALRANIA.WorldGen
{
    public class TriggerBoundsOffset
    {
        public float heightAboveFloor = 15;
        public float heightBelowFloor = 15;
    }
}
