/// <summary>
/// Builds a key hint from the item that shares this key's ID. The hint's id and name get a "hint_"
/// prefix, its text is the given text followed by the item name, and its icon comes from the item.
/// </summary>
[System.Serializable]
public class KeyReference : DatabaseReference
{
    public KeyReference(string ID, string name) : base(ID, name) { }

    public HintMessageData KeyMessage(string text)
    {
        var item = GameServices.assetCaches.databaseStore.itemDatabase.GetItem(ID);
        var hintId = "hint_" + ID;
        var hintName = "hint_" + name;
        var hintText = text + item.itemName;
        var hintIcon = item.MessageIcon();
        return new HintMessageData(hintId, hintName, hintText, hintIcon);
    }
}
