using UnityEngine;

// Builds the scene "MapScreen" in code, as the scene file would hold it.
public static class MapScreen
{
	public static void Register()
	{
	}
}
