/// <summary>
/// Plain field holder for a player's level. Nothing reads a level's fields, so it holds none.
/// </summary>
public class GPGPlayerLevel
{
}
