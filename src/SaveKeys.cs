/// <summary>
/// String constants used as save keys for the game parameters, player position, player data, each
/// equipment slot (head, face, torso, feet, main hand, off hand, trinkets), the equipment and item
/// inventories, complex effects, room, save date and save version. The equipment keys share the
/// "equipment." prefix. Changing a value changes the key that any code using it reads and writes.
/// </summary>
public class SaveKeys
{
    public const string GameParams = "gameParams";
    public const string PlayerPos = "playerPos";
    public const string Player = "player";
    public const string HeadEquipment = "equipment.head";
    public const string FaceEquipment = "equipment.face";
    public const string TorsoEquipment = "equipment.torso";
    public const string FeetEquipment = "equipment.feet";
    public const string MainHandEquipment = "equipment.mainHand";
    public const string OffHandEquipment =  "equipment.offHand";
    public const string TrinketsEquipment = "equipment.trinkets";
    public const string EquipmentInventory = "equipment.inventory";
    public const string PlayerInventory = "playerItemInventory";
    public const string PlayerComplexEffects = "playerComplexEffects";
    public const string PlayerRoom = "playerRoom";
    public const string SaveDate = "gameSaveDate";
    public const string SaveGameVersion = "gameVersion";
}
