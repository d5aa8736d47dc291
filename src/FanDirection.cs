/// <summary>
/// Which way a fan blade spins.
/// </summary>
public enum FanDirection
{
    normal,
    reversed
}
