/*
 * Declares an empty MonoBehaviour component with no fields or behaviour of its own.
 */
using GALRANIA.World;
using UnityEngine;

public class StorageRoomController : MonoBehaviour
{
}
