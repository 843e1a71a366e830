/// <summary>
/// Difficulty levels in order; code casts them to and from their index 0..count-1.
/// </summary>
public enum Difficulty
{
    Easy,
    Normal,
    Hard,
    Nightmare,
    Hell,
    Impossible
}
