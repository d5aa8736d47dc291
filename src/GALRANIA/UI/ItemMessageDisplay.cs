/*
 * Spawns item pick-up messages from a prefab under the message area and tracks them in a list.
 * Before each new message, entries that have already destroyed themselves are pruned. If five or
 * more still remain, the oldest is destroyed, so a run of pick-ups stays at a handful of visible
 * notices.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MEC;
using GALRANIA.Messages;

namespace GALRANIA.UI
{
    public class ItemMessageDisplay : MonoBehaviour
    {
        public List<ItemMessage> itemMessageList;

        [SerializeField]
        private GameObject messagePrefab;

        [SerializeField]
        private RectTransform messageArea;
		#region Unity Callbacks

		void Awake()
		{
			itemMessageList = new List<ItemMessage>();
		}

		#endregion

		public void CreateItemMessage(string name, Sprite icon)
		{
            CheckList();

			var newMessage = GameObject.Instantiate(messagePrefab);
            newMessage.name = "Item Message Slot";
            // Passing false keeps the prefab's local layout values instead of preserving its world
            // position.
            newMessage.transform.SetParent(messageArea, false);
            newMessage.transform.localScale = Vector3.one;

			var message = newMessage.GetComponent<ItemMessage>();

            message.icon.sprite = icon;
            message.textField.text = "+ " + name;

            itemMessageList.Add(message);
		}

        private void CheckList()
		{
            RemoveNullItems();

            if(itemMessageList.Count > 4)
			{
                GameObject.Destroy(itemMessageList[0].gameObject);
                itemMessageList.RemoveAt(0);
            }
		}

        private void RemoveNullItems()
		{
			// The loop runs backward, so RemoveAt doesn't shift entries that have not been checked
			// yet. Unity's == null also matches messages that destroyed themselves.
			for (int i = itemMessageList.Count - 1; i > -1; i--)
			{
                if(itemMessageList[i] == null)
                    itemMessageList.RemoveAt(i);
			}
		}
    }
}
