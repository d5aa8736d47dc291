/*
 * Tells the player follower to stop following and ends at once, so the graph moves on in the same
 * frame.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using GALRANIA.Entities.Followers;

namespace GALRANIA.ActionTasks
{
    [Category("Entity")]
    public class StopFollowing : ActionTask
    {
        public BBParameter<PlayerFollower> follower;

        protected override void OnExecute()
        {
            follower.value.StopFollowing();
            EndAction();
        }
    }
}
