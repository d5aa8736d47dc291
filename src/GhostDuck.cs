/*
 * Makes a rigidbody periodically rise, hover and play a sound after the player has come near.
 * Entering activateTrigger starts a randomised wait timer. Update, while in the resting state,
 * checks that timer, and when it finishes StartFloating plays the sound and starts the float
 * timer. When the float timer ends, StopFloating stops the sound and restarts the wait.
 * FixedUpdate applies the lift forces whenever isFloating is set.
 */
using GALRANIA.Audio;
using GALRANIA.Timers;
using UnityEngine;

public class GhostDuck : MonoBehaviour
{
   [SerializeField] private EventTrigger activateTrigger;
   [SerializeField] private Rigidbody _rigidbody;
   [SerializeField] private SoundEventData spookSound;
   [SerializeField] private int minSpookTime = 10;
   [SerializeField] private int maxSpookTime = 15;
   [SerializeField] private float maxSpeed = 2;
   private VariableBehaviorTimer timeBeforeSpook;
   private BehaviorTimer floatTimer;
   private bool isFloating;
   private Vector3 startHeight;
   private bool playedSound;
   DuckState state;
   /// <summary>
   /// Height in world units above startHeight at which the strong lift gives way to the weaker
   /// hover force.
   /// </summary>
   float distanceAboveStart = 1.75f;

   void Awake()
   {
      // Only the enter callback does anything; the exit callback is empty.
      activateTrigger.Register((collider) =>
      {
         OnPlayerApproach(collider);
      }, (collider) => { });

      timeBeforeSpook = new VariableBehaviorTimer("Wait to be spooky", 7.5f, minSpookTime, maxSpookTime, gameObject, false);
      // Random.Range with integers excludes the maximum, so the float duration is a whole number
      // from 25 to 34.
      floatTimer = new BehaviorTimer("Float timer", Random.Range(25, 35), this.gameObject, false);
      TeleportToNewSpot(transform.position);
   }

   private void TeleportToNewSpot(Vector3 pos)
   {
      transform.position = pos;
      // The whole position is stored, but FixedUpdate reads only its y.
      startHeight = this.transform.position;
   }

   void OnPlayerApproach(Collider collider)
   {
      timeBeforeSpook.Start();
   }

   enum DuckState
   {
      resting, traveling,
   }




   // Update is called once per frame
   void Update()
   {
      switch(state)
      {
         case DuckState.resting:
            WhileResting();
            break;

         case DuckState.traveling:
            WhileTraveling();
            break;


      }
   }

   void WhileResting()
   {
      if (!isFloating && timeBeforeSpook.Done())
      {
         StartFloating();
      }
      else if(isFloating && floatTimer.Done())
      {
         StopFloating();
      }
   }

   void WhileTraveling()
   {

   }

   void FixedUpdate()
   {
      if(isFloating)
      {
         // Below the target height the force is 15 times the mass, which adds 15 units/s² of
         // upward acceleration on top of gravity. The total speed, horizontal part included, is
         // then clamped to maxSpeed, 2 by default.
         if(transform.position.y - startHeight.y < distanceAboveStart)
         {
            _rigidbody.AddForce(Vector3.up * _rigidbody.mass * 15f);
            if(_rigidbody.velocity.magnitude > maxSpeed)
            {
               _rigidbody.velocity = Vector3.ClampMagnitude(_rigidbody.velocity, maxSpeed);
            }

         }
         else
         {
            // At or above the height the lift is two thirds of the gravity strength. With the
            // default gravity of -9.81 this is about 6.54 per unit of mass, so a body under
            // gravity sinks back below the height and the two branches alternate, making it bob.
            _rigidbody.AddForce(Vector3.up * _rigidbody.mass * -Physics.gravity.y / 1.5f);
         }
      }
   }

   void StartFloating()
   {
      gameObject.layer = LayerMask.NameToLayer("IgnorePlayerCollisions");
      // The wait timer is reset while floating, and StopFloating starts it again, so every float
      // is followed by a fresh wait.
      timeBeforeSpook.StopAndReset();
      isFloating = true;
     spookSound.Play();
     floatTimer.Start();
   }
   void StopFloating()
   {
      timeBeforeSpook.Start();
      floatTimer.StopAndReset();
      spookSound.Stop(true);
      isFloating = false;
   }
}
