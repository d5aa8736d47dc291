/*
 * Calls DisableCollection on a StreamedEntityCollection from the blackboard and reports success in
 * the same execute.
 */
using GALRANIA.Streaming;

namespace GALRANIA.ActionTasks
{
	using NodeCanvas.Framework;

	using ParadoxNotion.Design;

	using UnityEngine;

	[Category("Streaming")]
	public class UnloadEntityPool : ActionTask 
	{
        [BlackboardOnly] public BBParameter<StreamedEntityCollection> entityPool;

        protected override void OnExecute()
		{
            this.entityPool.value.DisableCollection();
            this.EndAction(true);
		}
	}
}
