/*
 * Relays the player entering a trigger volume to the rest of the game, tagged with one cluster.
 * Initialize stores the cluster and subscribes to the EventTrigger. OnEnter broadcasts
 * PlayerEnteredStreamedClusterTrigger with that cluster only while the game state is loading.
 */
using GALRANIA.Messages;
using GALRANIA.Streaming;
using UnityEngine;

namespace GALRANIA.WorldGen
{
    [RequireComponent(typeof(EventTrigger))]
    public class SetStreamedClusterTrigger : MonoBehaviour
    {
        [SerializeField] private EventTrigger _eventTrigger;

        private RadialGridClusterBuilder cluster;

        /// <summary>
        /// Unity calls Reset when the component is added or reset in the editor, which fills
        /// _eventTrigger from the required EventTrigger.
        /// </summary>
        void Reset()
        {
            _eventTrigger = GetComponent<EventTrigger>();
        }

        public void Initialize(RadialGridClusterBuilder cluster)
        {
            this.cluster = cluster;
            // Each call adds another handler, so Initialize should run once per trigger.
            _eventTrigger.onEnterTrigger += OnEnter;
        }

        void OnEnter(Collider collider)
        {
            if (Engine.GameState == GameState.loading)
            {
                Messenger.Broadcast(GameEvents.PlayerEnteredStreamedClusterTrigger, cluster);
            }
        }
    }
}
