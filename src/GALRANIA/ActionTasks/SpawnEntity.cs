/*
 * Asks the blackboard EntitySpawner to spawn once and reports success without checking the result.
 */
using UnityEngine;

using NodeCanvas.Framework;



namespace GALRANIA.ActionTasks
{
	public class SpawnEntity : ActionTask 
	{
        public BBParameter<EntitySpawner> entitySpawner;

        protected override void OnExecute()
		{
            this.entitySpawner.value.SpawnEntity();

            EndAction(true);
        }
	}
}
