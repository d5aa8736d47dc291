/*
 * Tells the spawn data that its entity has despawned, then ends the action in the same frame it
 * started.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using GALRANIA.AI;

namespace GALRANIA.ActionTasks
{
    [Category("Entity")]
    public class DespawnEntity : ActionTask
    {
        public BBParameter<EntitySpawnData> spawnData;

        protected override void OnExecute()
        {
            spawnData.value.OnDespawn();
            EndAction();
        }
    }
}
