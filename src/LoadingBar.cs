/*
 * Feeds StatBar a fixed maximum of 100 and the loader's current progress.
 */
using GALRANIA.SaveLoad;
using UnityEngine;

public class LoadingBar : StatBar
{
    protected override Vector2 GetPercentage()
    {
        return new Vector2(100f, GameServices.gameLoader.LoaderProgress);
    }
}
