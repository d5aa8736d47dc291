/*
 * Unity component holding a target ItemActor field and an empty OnEnable.
 */
using System; using GALRANIA; using GALRANIA.Messages;
using UnityEngine;

namespace GALRANIA.Items {
    public class BroadcastMessageOnPickup : MonoBehaviour
    {

        ItemActor targetItem;

        void OnEnable()
        {
        }

    }
}
