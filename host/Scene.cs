using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

// Small helpers the scene builders share: named objects with components, under a parent.
public static class Scene
{
	// A new object under parent (or at the top when parent is null) with the given components.
	public static GameObject Obj(string name, Transform parent, params Type[] components)
	{
		GameObject go = new GameObject(name, components);
		// false keeps the new object's local position, rotation and scale, so it sits at its
		// parent's origin rather than at the world origin.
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
		TextMesh mesh = Obj(name, parent, typeof(TextMesh)).GetComponent<TextMesh>();
		mesh.text = text;
		return mesh;
	}

	// A private [SerializeField] field set as the scene file would hold it.
	public static void Set(object target, string field, object value)
	{
		// GetField gives null for a misspelt name, so this throws instead of silently doing
		// nothing. Private fields declared on a base class are not found.
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
	}

	// Animation clips do not exist: a clip's event is called by name, length seconds after its trigger is set on an object
	// with a T (a clip with several events registers each of them, in order).
	private class Clip
	{
		public Func<Component[]> owners;
		public string trigger;
		public string method;
		public float length;
	}

	private static readonly List<Clip> clips = new List<Clip>();
	private static readonly List<KeyValuePair<float, KeyValuePair<GameObject, string>>> due = new List<KeyValuePair<float, KeyValuePair<GameObject, string>>>();

	public static void OnTrigger<T>(string trigger, string method, float length) where T : Component
	{
		// The search runs on every PlayClips call, so objects spawned after registration are
		// picked up; inactive ones are not.
		clips.Add(new Clip { owners = () => UnityEngine.Object.FindObjectsOfType<T>(), trigger = trigger, method = method, length = length });
	}

	// Called after each frame: takes set triggers as a clip would and calls the events that are due.
	public static void PlayClips()
	{
		List<KeyValuePair<Animator, string>> played = new List<KeyValuePair<Animator, string>>();
		foreach (Clip clip in clips)
		{
			foreach (Component owner in clip.owners())
			{
				Animator animator = owner.GetComponent<Animator>();
				if (animator == null || !animator.GetBool(clip.trigger)) continue;
				played.Add(new KeyValuePair<Animator, string>(animator, clip.trigger));
				// Unscaled time, so a paused or slowed timeScale does not delay events: a trigger
				// seen at 3.0 s with length 0.5 fires at 3.5 s or the first frame after.
				due.Add(new KeyValuePair<float, KeyValuePair<GameObject, string>>(Time.unscaledTime + clip.length, new KeyValuePair<GameObject, string>(owner.gameObject, clip.method)));
			}
		}
		// Resetting only after every clip has looked lets several clips on one trigger all
		// register their events.
		foreach (var clip in played) clip.Key.ResetTrigger(clip.Value);
		// A copy, because due is changed inside the loop.
		foreach (var call in due.ToArray())
		{
			if (call.Key > Time.unscaledTime) continue;
			due.Remove(call);
			// Destroyed objects compare equal to null in Unity, so their pending events are
			// dropped.
			if (call.Value.Key != null) call.Value.Key.SendMessage(call.Value.Value, SendMessageOptions.DontRequireReceiver);
		}
	}
}
