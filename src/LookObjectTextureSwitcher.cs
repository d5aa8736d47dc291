/*
 * Each time the linked LookObject raises onSpotted, one material slot on the renderer gets a
 * randomly chosen texture from the array.
 */
using GALRANIA.LookObjects;
using UnityEngine;

public class LookObjectTextureSwitcher : MonoBehaviour
{
    [SerializeField] Texture[] textures;
    [SerializeField] LookObject lookObject;
    [SerializeField] int materialPosition;
    [SerializeField] Renderer rend;

    public void Awake()
    {
        lookObject.onSpotted += SwitchMaterial;
    }

    public void OnDestroy()
    {
        // Unsubscribing here stops the LookObject from calling back into this destroyed component.
        lookObject.onSpotted -= SwitchMaterial;
    }

    void SwitchMaterial(LookDetector detector)
    {
        int index = Random.Range(0, textures.Length);

        rend.materials[materialPosition].mainTexture = textures[index];
    }
}
