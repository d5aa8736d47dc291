/*
 * Condition whose OnCheck always returns false. It succeeds only when the ClickableObject's
 * onClick fires and OnInteract reports true through YieldReturn. It subscribes in OnEnable when
 * the value already exists; otherwise it subscribes later in OnCheck once the value appears, and
 * callbackSet stops a second subscription. OnDisable unsubscribes and clears the flag.
 */
using NodeCanvas.Framework;
using UnityEngine;

namespace NodeCanvas.Tasks.Conditions
{

	public class WaitForInteract : ConditionTask
	{

		public BBParameter<ClickableObject> interactable;
		private bool callbackSet;

		protected override bool OnCheck()
		{
			// task needs to register to callback after both bb have propegated
			if (!callbackSet && interactable.value != null)
			{
				interactable.value.onClick += OnInteract;
				callbackSet = true;
			}

			return false;
		}

		protected override void OnEnable()
		{
			if(interactable.value == null)
			{
				return;
			}
			interactable.value.onClick += OnInteract;
			callbackSet = true;
		}

		protected override void OnDisable()
		{
			if (interactable.value != null)
			{
				interactable.value.onClick -= OnInteract;
			}
			callbackSet = false;
		}

		private void OnInteract()
		{
			YieldReturn(true);
		}
	}
}
