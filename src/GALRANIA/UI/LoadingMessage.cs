/*
 * Shows a loading canvas while a cluster load runs during a game in progress and hides it when the
 * load completes. The listeners live only while the component is enabled, and the canvas starts
 * hidden on each enable.
 */
using UnityEngine;
using GALRANIA.WorldGen;
using GALRANIA.Messages;

namespace GALRANIA.UI
{
    public class LoadingMessage : MonoBehaviour
    {
        [SerializeField]
        private GameObject _messageCanvas;

		private void OnEnable()
		{
            _messageCanvas.SetActive(false);
            Messenger.AddListener<RadialGridClusterBuilder>(LoadEvents.ClusterLoadBegin, OnLoadBegin);
            Messenger.AddListener(LoadEvents.ClusterLoadComplete, OnLoadComplete);
        }

        private void OnDisable()
        {
            Messenger.RemoveListener<RadialGridClusterBuilder>(LoadEvents.ClusterLoadBegin, OnLoadBegin);
            Messenger.RemoveListener(LoadEvents.ClusterLoadComplete, OnLoadComplete);
        }

        private void OnLoadBegin(RadialGridClusterBuilder cluster)
		{
			// Cluster loads that happen before a game is running show nothing.
			if (Engine.GameInProgress)
			{
                _messageCanvas.SetActive(true);
            }
		}
		
        private void OnLoadComplete()
		{
			if (Engine.GameInProgress)
			{
                _messageCanvas.SetActive(false);
            }
		}
    }
}
