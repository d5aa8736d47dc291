/*
 * Feeds a stat bar the player's blink frequency (x) and time until the next blink (y).
 */
using UnityEngine;

public class BlinkBar : StatBar
{
    protected override Vector2 GetPercentage()
    {
        return new Vector2(Engine.player.playerBlink.blinkFrequency, Engine.player.playerBlink.timeUntilBlink);
    }
}
