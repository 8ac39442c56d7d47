using UnityEngine;

// Builds the scene "ShopScene" in code, as the scene file would hold it.
public static class ShopScene
{
	public static void Register()
	{
	}
}
