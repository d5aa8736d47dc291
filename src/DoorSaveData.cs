/// <summary>
/// Serializable open and locked flags stored per door in the save file.
/// </summary>
[System.Serializable]
public class DoorSaveData
{
    public bool isOpen;
    public bool isLocked;
}
