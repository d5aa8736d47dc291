/// <summary>
/// The equipment slot an EquippableItem goes into.
/// </summary>
public enum EquipmentType
{
    head,
    face,
    torso,
    feet,
    mainHand,
    offHand,
    trinket
}
