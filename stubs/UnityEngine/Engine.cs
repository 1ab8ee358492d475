// Stand-in for the Unity engine: clock, input, resources, application, logging and audio, as plain stored values.
// Resources.LoadAll<Sprite> gives a blank sheet of 256 sprites: more than the highest index the game can use
// (112 for the player sheets, 16 a weapon image on the sword sheet).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	/// One simulated clock for both readings; the host advances it each frame.
	public static class Time
	{
		static float now;
		public static float time { get { return now; } }
		public static float timeSinceLevelLoad { get { return now; } }
		public static void advance(float seconds) { now += seconds; }
	}

	/// Keys that the host holds; a key is "down" in the first frame it is held.
	public static class Input
	{
		static HashSet<KeyCode> held = new HashSet<KeyCode>();
		static HashSet<KeyCode> before = new HashSet<KeyCode>();

		public static void set_held(IEnumerable<KeyCode> keys)
		{
			before = held;
			held = new HashSet<KeyCode>(keys);
		}

		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return held.Contains(key) && !before.Contains(key); }

		/// Unity's default input settings: the arrow keys.
		public static float GetAxisRaw(string axis)
		{
			KeyCode plus = axis == "Horizontal" ? KeyCode.RightArrow : KeyCode.UpArrow;
			KeyCode minus = axis == "Horizontal" ? KeyCode.LeftArrow : KeyCode.DownArrow;
			if (axis != "Horizontal" && axis != "Vertical") return 0;
			return (GetKey(plus) ? 1 : 0) - (GetKey(minus) ? 1 : 0);
		}
	}

	public static class Application
	{
		public static string dataPath = AppContext.BaseDirectory.Replace('\\', '/').TrimEnd('/') + "/Assets";
		public static string persistentDataPath = Path.Combine(Path.GetTempPath(), "ibbrave").Replace('\\', '/');
		public static bool quit_requested;
		public static void Quit() { quit_requested = true; }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.Error.WriteLine(message); }
	}

	public static class GUIUtility
	{
		public static string systemCopyBuffer = "";
	}

	public class TextAsset : Object
	{
		public string text { get; private set; }
		public TextAsset(string text) { this.text = text; }
	}

	/// Missing art: blank placeholders.
	public class Sprite : Object { }
	public class Font : Object { }
	public class AudioClip : Object { }

	public static class Resources
	{
		public const int SHEET_SPRITES = 256;

		/// A text asset read from <dataPath>/Resources/<path>.csv (or .txt); null when there is none.
		public static Object Load(string path)
		{
			foreach (string ext in new[] { ".csv", ".txt" })
			{
				string file = Application.dataPath + "/Resources/" + path + ext;
				if (File.Exists(file)) return new TextAsset(File.ReadAllText(file));
			}
			return null;
		}

		public static T Load<T>(string path) where T : Object
		{
			if (typeof(T) == typeof(TextAsset)) return Load(path) as T;
			return (T)Activator.CreateInstance(typeof(T));
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			T[] sheet = new T[SHEET_SPRITES];
			for (int i = 0; i < sheet.Length; i++) sheet[i] = (T)Activator.CreateInstance(typeof(T));
			return sheet;
		}
	}

	public class SpriteRenderer : Component
	{
		public Sprite sprite;
	}

	/// Records play and stop only.
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public float volume = 1;
		public bool isPlaying;
		public void Play() { isPlaying = true; }
		public void PlayOneShot(AudioClip c) { }
		public void Stop() { isPlaying = false; }
	}
}

namespace UnityEngine.UI
{
	public class Graphic : MonoBehaviour
	{
		public Color color = new Color(1, 1, 1, 1);
	}

	public class Image : Graphic
	{
		public Sprite sprite;
	}

	public class Text : Graphic
	{
		public string text = "";
		public Font font;
	}

	public class InputField : MonoBehaviour
	{
		public string text = "";
		public bool isFocused;
		public void ActivateInputField() { isFocused = true; }
		public void DeactivateInputField() { isFocused = false; }
	}
}
