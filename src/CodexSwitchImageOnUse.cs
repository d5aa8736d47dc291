/*
 * Each call to ToggleSpriteImage swaps the target image between the default and the active sprite.
 * The flag starts false, so the first call shows activeSprite.
 */
using Sirenix.Serialization;
using UnityEngine;
using UnityEngine.UI;

public class CodexSwitchImageOnUse : MonoBehaviour
{

    [SerializeField]
    private Sprite defaultSprite;

    [SerializeField]
    private Sprite activeSprite;

    [SerializeField]
    private Image targetImage;

    private bool isSpriteActive = false;

    public void ToggleSpriteImage()
    {
        isSpriteActive = !isSpriteActive;

        if(isSpriteActive)
        {
            targetImage.sprite = activeSprite;
        }
        else
        {
            targetImage.sprite = defaultSprite;
        }
    }

}
