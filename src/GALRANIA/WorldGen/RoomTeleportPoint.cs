/*
 * Component with no members of its own beyond MonoBehaviour.
 */
using UnityEngine;

namespace GALRANIA.WorldGen
{
    public class RoomTeleportPoint : MonoBehaviour
    {

    }
}
