/*
 * Asset storing a death screen's serialized ID, friendly name, description and text asset. It
 * exposes read-only accessors for all but the description, and id reads through the SerializedID.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "CB/Game Assets/Death Screen")]
public class DeathScreen : ScriptableObject
{
    [SerializeField]
    private SerializedID _id;
    [SerializeField]
    private string _friendlyName;
    [SerializeField]
    private string _description;
    [SerializeField]
    private TextAsset _text;

    public string id
    {
        get { return _id.id; }
    }

    public string friendlyName
    {
        get { return _friendlyName; }
    }

    public TextAsset text
    {
        get { return _text; }
    }
}
