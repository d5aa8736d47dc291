/// <summary>
/// The channel of the crosshair colour that a settings slider changes.
/// </summary>
public enum CrosshairColor
{
    red,
    green,
    blue,
    alpha
}
