/*
 * Copies the bounds returned by an ISpawnArea's GetSpawnBounds into a blackboard Bounds variable,
 * and succeeds within the same execute.
 */
using System.Runtime.CompilerServices;

using GALRANIA.AI;
using GALRANIA.WorldGen;

using NodeCanvas.Framework;

using UnityEngine;

namespace GALRANIA.ActionTasks
{
	public class SetBoundsFromSpawnArea : ActionTask 
	{
        public BBParameter<ISpawnArea> spawnArea;
        public BBParameter<Bounds> bounds;

        protected override void OnExecute()
		{
            this.bounds.value = this.spawnArea.value.GetSpawnBounds();
            this.EndAction(true);
		}
	}
}
