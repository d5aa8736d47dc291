/*
 * Tells the player follower to start following, passing true, and finishes at once without waiting
 * on the follower.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using GALRANIA.Entities.Followers;

namespace GALRANIA.ActionTasks
{
    [Category("Entity")]
    public class StartFollowing : ActionTask
    {
        public BBParameter<PlayerFollower> follower;

        protected override void OnExecute()
        {
            follower.value.StartFollowing(true);
            EndAction();
        }
    }
}
