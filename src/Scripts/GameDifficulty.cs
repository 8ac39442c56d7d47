/// <summary>
/// Lists three difficulty levels, numbered by default from Squire at 0 to Epic at 2.
/// </summary>
public enum GameDifficulty
{
	Squire,
	Knight,
	Epic
}
