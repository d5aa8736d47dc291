/// <summary>
/// A character's stats, by the names the PlayerStats use.
/// </summary>
public interface ICharacter
{
    float SprintSpeed { get; }
}
