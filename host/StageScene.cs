using UnityEngine;

// Builds the scene "StageScene" in code, as the scene file would hold it.
public static class StageScene
{
	public static void Register()
	{
	}
}
