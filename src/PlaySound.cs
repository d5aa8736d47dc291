/*
 * An effect that plays the configured sound event through Play(null, true, null).
 */
using UnityEngine;

public class PlaySound : EffectAction
{
    public GALRANIA.Audio.SoundEventData sound;

    public override void Do()
    {
        sound.Play(null, true, null);
    }
}
