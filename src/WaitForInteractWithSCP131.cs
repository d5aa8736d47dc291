/*
 * A NodeCanvas condition that never passes on its own check. It subscribes to the click event of
 * each listed entity's child ClickableObject and reports true through YieldReturn when one is
 * clicked.
 */
using System.Collections.Generic;
using GALRANIA.AI;
using NodeCanvas.Framework;
using UnityEngine;

public class WaitForInteractWithSCP131 : ConditionTask
{
    public BBParameter<List<SCP131Instance>> entities;

    private bool callbackSet;

    protected override bool OnCheck()
    {
        // Subscribes here if the list was still null at enable time.
        if (!callbackSet && entities.value != null)
        {
            AddCallback();
        }
        return false;
    }

    void AddCallback()
    {
        for (int i = 0; i < entities.value.Count; i++)
        {
            ClickableObject interactables =
                entities.value[i].GetComponentInChildren<ClickableObject>();
            // Entities without a ClickableObject in their children are skipped.
            if (interactables != null)
            {
                interactables.onClick += OnInteract;
            }
        }
        callbackSet = true;
    }

    protected override void OnEnable()
    {
        if (entities.value == null)
        {
            return;
        }
        AddCallback();
    }

    protected override void OnDisable()
    {
        if (entities.value != null)
        {
            for (int i = 0; i < entities.value.Count; i++)
            {
                ClickableObject interactables =
                    entities.value[i].GetComponentInChildren<ClickableObject>();
                if (interactables != null)
                {
                    interactables.onClick -= OnInteract;
                }
            }
        }
        // Cleared so the next enable or check subscribes again.
        callbackSet = false;
    }


	private void OnInteract()
	{
		YieldReturn(true);
	}
}
