/*
 * A variable-length behaviour timer that, once its time runs out, completes only with a given
 * chance and otherwise restarts with a new random length.
 */
using System;
using UnityEngine;

namespace GALRANIA.Timers
{
    public class RandomVariableBehaviorTimer : VariableBehaviorTimer
    {
        private float randomChance;
        private System.Random random;
        
        public RandomVariableBehaviorTimer(string timerName, float duration, float minTime, float maxTime, int randomChance, GameObject owningObject) : base(timerName, duration, minTime, maxTime, owningObject)
        {
            this.randomChance = randomChance;
            // Seeding from a new GUID's hash gives each timer its own random sequence.
            random = new System.Random(Guid.NewGuid().GetHashCode());
        }

        public override bool Done()
        {
            bool done = false;

            if (base.Done())
            {
                // Next(0, 100) yields 0 to 99. With randomChance 30, the check passes on 31 of 100
                // draws, and a value of 99 or more always passes.
                done = random.Next(0, 100) <= randomChance;

                if (done == false)
                {
                    // A failed roll restarts the timer, which draws a new duration, so Done stays
                    // false until a later expiry passes the roll.
                    Reset();
                }
            }
            return done;
        }
    }
}
