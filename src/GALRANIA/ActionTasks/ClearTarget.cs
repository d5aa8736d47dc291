/*
 * Empties the target variable so later tasks see no damage receiver, then reports success at once.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

namespace GALRANIA.ActionTasks
{
    public class ClearTarget : ActionTask
    {
        public BBParameter<IDamageReceiver> target;

        protected override void OnExecute()
        {
            target.value = null;
            EndAction(true);
        }
    }
}
