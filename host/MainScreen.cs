using UnityEngine;

// Builds the scene "MainScreen" in code, as the scene file would hold it.
public static class MainScreen
{
	public static void Register()
	{
	}
}
