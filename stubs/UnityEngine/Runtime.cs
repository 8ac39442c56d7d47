// Stand-in for Unity's runtime services: Time, Application, Screen, Input, Resources, Debug, SceneManager.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Time
	{
		private static float scale = 1f;

		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float time { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static float timeSinceLevelLoad { get; internal set; }
		public static int frameCount { get { return Engine.frameCount; } }
		public static float timeScale { get { return scale; } set { scale = value; } }

		internal static void advance(float step)
		{
			unscaledDeltaTime = step;
			deltaTime = step * scale;
			time += deltaTime;
			unscaledTime += step;
			realtimeSinceStartup += step;
			timeSinceLevelLoad += deltaTime;
		}

		internal static void Reset()
		{
			scale = 1f;
			deltaTime = unscaledDeltaTime = time = unscaledTime = realtimeSinceStartup = timeSinceLevelLoad = 0f;
		}
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		LinuxPlayer = 13,
		LinuxEditor = 16,
		PS4 = 25,
		XboxOne = 27,
		Switch = 32
	}

	public static class Application
	{
		// The folder the save files go to; the host or a test sets it.
		public static string persistentDataPath { get; set; } = System.IO.Path.GetTempPath();
		/// <summary>
		/// Always false in this stub, whereas Unity reports true inside the editor.
		/// </summary>
		public static bool isEditor { get { return false; } }
		/// <summary>
		/// Fixed to LinuxPlayer here, whereas Unity reports the platform actually running.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static bool quitRequested { get; internal set; }

		public static string loadedLevelName { get; internal set; } = "";

		public static void LoadLevel(string name) { Engine.pendingScene = name; }

		public static bool CanStreamedLevelBeLoaded(string levelName) { return Engine.HasScene(levelName); }

		public static void Quit()
		{
			Debug.Log("Application.Quit");
			quitRequested = true;
		}
	}

	public static class Screen
	{
		public static int width { get; private set; } = 1920;
		public static int height { get; private set; } = 1080;
		public static bool fullScreen { get; set; } = true;

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
			fullScreen = fullscreen;
		}
	}

	public static class Input
	{
		// No joystick is plugged into the stand-in.
		public static string[] GetJoystickNames() { return new string[0]; }
	}

	public static class Resources
	{
		public static Object Load(string path)
		{
			Object prefab;
			return Engine.resources.TryGetValue(path, out prefab) ? prefab : null;
		}
	}

	public static class Debug
	{
		private static void write(string level, object message)
		{
			string line = level + " " + message;
			Engine.log.Add(line);
			if (Engine.echo) Console.WriteLine(line);
		}

		public static void Log(object message) { write("[log]", message); }
		public static void LogWarning(object message) { write("[warning]", message); }
		public static void LogError(object message) { write("[error]", message); }
		public static void LogException(Exception exception) { LogError(exception); }
		public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
		public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
		public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single = 0,
		Additive = 1
	}

	public struct Scene
	{
		public string name { get; internal set; }
	}

	public static class SceneManager
	{
		/// <summary>
		/// The mode is ignored and only the name is stored as pending. In Unity, Additive keeps the
		/// scenes already loaded.
		/// </summary>
		public static void LoadScene(string sceneName, LoadSceneMode mode) { Engine.pendingScene = sceneName; }
		public static Scene GetActiveScene() { return new Scene { name = Application.loadedLevelName }; }
	}
}

namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode
	{
		Off = 0,
		On = 1
	}
}

namespace UnityEngine.Assertions
{
	/// <summary>
	/// Empty here, unlike Unity's Assert, which offers checks such as IsTrue and AreEqual.
	/// </summary>
	public static class Assert
	{
	}
}
