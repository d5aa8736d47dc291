/*
 * Plain holder for a tool's info title, sprite and description references.
 */
using UnityEngine;
using UnityEngine.UI;
using GALRANIA.Settings;
using GALRANIA.Messages;

public class ToolButtonInfo
{
    public Text infoTitle;
    public Sprite infoSprite;
    public Text infoDescription;
}
