/*
 * Empty abstract base shared by hallway and unique-room spawn entries.
 */
using UnityEngine;

namespace GALRANIA.WorldGen
{
    public abstract class RoomSpawnData
    {

    }
}
