/// <summary>
/// The steps of the core room discovery sequence, saved with the game.
/// </summary>
public enum CoreRoomDiscoveryState
{
    NOT_STARTED,
    IN_LOBBY,
    IN_OUTER_RING,
    LEFT_OUTER_RING,
    DONE
}
