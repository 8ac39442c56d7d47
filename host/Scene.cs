using System;
using UnityEngine;

// Small helpers the scene builders share: named objects with components, under a parent.
public static class Scene
{
	// A new object under parent (or at the top when parent is null) with the given components.
	public static GameObject Obj(string name, Transform parent, params Type[] components)
	{
		GameObject go = new GameObject(name, components);
		if (parent != null) go.transform.SetParent(parent, false);
		return go;
	}

	// An object with a blank sprite, as art would have.
	public static GameObject Sprite(string name, Transform parent)
	{
		GameObject go = Obj(name, parent, typeof(SpriteRenderer));
		go.GetComponent<SpriteRenderer>().sprite = Engine.BlankSprite(name);
		return go;
	}

	// An object with a TextMesh showing text.
	public static TextMesh Text(string name, Transform parent, string text)
	{
		TextMesh mesh = Obj(name, parent, typeof(TextMesh), typeof(MeshRenderer)).GetComponent<TextMesh>();
		mesh.text = text;
		return mesh;
	}
}
