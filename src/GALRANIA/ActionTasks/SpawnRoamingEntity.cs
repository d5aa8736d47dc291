/*
 * Calls Spawn on the roaming entity held in the blackboard and ends the action in the same frame.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using GALRANIA.AI;

namespace GALRANIA.ActionTasks
{
    [Category("Entity")]
    public class SpawnRoamingEntity : ActionTask
    {
        public BBParameter<RoamingEntity> entity;

        protected override void OnExecute()
        {
            entity.value.Spawn();
            EndAction();
        }
    }
}
