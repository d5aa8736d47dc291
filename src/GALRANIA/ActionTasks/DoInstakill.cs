/*
 * Kills the target outright when it is alive and open to attack, then ends the action in the same
 * frame.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

namespace GALRANIA.ActionTasks
{
    [Category("Entity")]
    public class DoInstakill : ActionTask
    {
        public BBParameter<IDamageReceiver> attackTarget;
        public BBParameter<AttackerData> attackerData;

        /// <summary>
        /// True only for a living target that currently accepts attacks; attackTarget must be set
        /// before this runs.
        /// </summary>
        bool canBeAttacked { get { return !attackTarget.value.IsDead && attackTarget.value.CanBeAttacked; } }

        protected override void OnExecute()
        {
            if (canBeAttacked)
            {
                attackTarget.value.InstaKill(attackerData.value);
            }
            // Ends whether or not the kill happened, so the graph cannot tell the two cases apart.
            EndAction();
        }
    }
}
