/*
 * Condition that reads the player's blink-system flag. The PlayerBlink under the player is looked
 * up on enable and released on disable, so checks need an enabled task.
 */
using NodeCanvas.Framework;

namespace GALRANIA.ConditionTasks {
  public class BlinkSystemActive: ConditionTask {
    private PlayerBlink playerBlink;

    protected override void OnEnable() {
      playerBlink = Engine.player.GetComponentInChildren<PlayerBlink>();
    }

    protected override bool OnCheck() {
      return playerBlink.blinkSystemActive;
    }

    protected override void OnDisable() {
      playerBlink = null;
    }
  }
}
