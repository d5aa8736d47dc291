/*
 * An effect whose Do only logs the serialized music name; Music exposes that name read-only.
 */
using UnityEngine;

public class PlayMusic : EffectAction {

    [SerializeField]
    private string music;

    public string Music
    {
        get
        {
            return music;
        }
    }

    public override void Do()
    {
        Debug.Log("Playing music clip: " + music);
    }
}
