/*
 * Copies the transform of Engine.player into a blackboard variable and ends in the same execute,
 * so it captures whatever player object exists at that moment.
 */
using NodeCanvas.Framework;

using ParadoxNotion.Design;

namespace GALRANIA.ActionTasks
{
	[Category("Player")]
	[Description("Gets the transform of the player")]
	public class GetPlayerTransform : ActionTask 
	{
        [BlackboardOnly] public BBParameter<UnityEngine.Transform> setTransformToPlayer;

        protected override void OnExecute()
		{
            this.setTransformToPlayer.value = Engine.player.transform;

            EndAction();
		}
	}
}
