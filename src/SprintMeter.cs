/*
 * Supplies the bar with maximum sprint time as x and remaining sprint time as y.
 */
using UnityEngine;
using UnityEngine.UI;

public class SprintMeter : StatBar
{
	protected override Vector2 GetPercentage()
	{
		return new Vector2(Engine.player.maxSprintTime, Engine.player.sprintTimer);
	}
}
