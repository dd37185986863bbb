// Stand-in for the Unity engine's value types, device, screen, time, log and resources: the members
// the scripts call. The device is a phone (Android) whose position the host sets.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public static Vector2 zero { get { return new Vector2(0, 0); } }
		public static Vector2 one { get { return new Vector2(1, 1); } }
		public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
		public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }
	}

	public struct Rect
	{
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }

		public bool Contains(Vector2 p)
		{
			return p.x >= x && p.x < x + width && p.y >= y && p.y < y + height;
		}
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color white { get { return new Color(1, 1, 1, 1); } }
	}

	public struct Color32
	{
		public byte r, g, b, a;
		public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static implicit operator Color(Color32 c) { return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f); }
	}

	public static class Mathf
	{
		public const float Infinity = float.PositiveInfinity;
		public const float NegativeInfinity = float.NegativeInfinity;
		public static float Round(float f) { return (float)Math.Round(f); }

		public static float PingPong(float t, float length)
		{
			float r = t % (length * 2);
			return length - Math.Abs(r - length);
		}
	}

	public static class Time
	{
		public static float time { get { return (float)Motor.reloj.Elapsed.TotalSeconds; } }
		public static float deltaTime { get { return Motor.delta; } }
	}

	public struct Touch
	{
		public int fingerId;
	}

	public enum LocationServiceStatus { Stopped, Initializing, Running, Failed }

	public struct LocationInfo
	{
		public float latitude, longitude;
	}

	public class LocationService
	{
		public LocationServiceStatus status;
		public LocationInfo lastData;
		/// <summary>
		/// Goes straight to Running, unlike Unity, which reports Initializing first and may end in
		/// Failed.
		/// </summary>
		public void Start() { status = LocationServiceStatus.Running; }
	}

	/// <summary>touches and location.lastData are what the host says the device has.</summary>
	public static class Input
	{
		public static Touch[] touches = new Touch[0];
		public static LocationService location = new LocationService();
	}

	public static class Debug
	{
		public static void Log(object mensaje) { Console.WriteLine(mensaje); }
		public static void LogError(object mensaje) { Console.WriteLine("ERROR: " + mensaje); }
	}

	public enum RuntimePlatform { OSXEditor, OSXPlayer, OSXWebPlayer, WindowsWebPlayer, WindowsEditor, IPhonePlayer, Android }

	public static class Application
	{
		public static string persistentDataPath = Path.Combine(Path.GetTempPath(), "persistentDataPath");
		/// <summary>
		/// Always Android here; Unity reports the platform actually running.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

		/// <summary>The phone would open its browser; here the address is printed.</summary>
		public static void OpenURL(string url) { Console.WriteLine("Application.OpenURL: " + url); }
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed, writable sizes here; in Unity these are read-only and follow the real screen.
		/// </summary>
		public static int width = 1080, height = 1920;
	}

	public class Camera : Behaviour { }

	public static class RectTransformUtility
	{
		/// <summary>
		/// Returns the point unchanged and ignores the camera, unlike Unity, which projects it to
		/// screen pixels.
		/// </summary>
		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 punto) { return punto; }
	}

	public class WaitForSeconds
	{
		internal float segundos;
		public WaitForSeconds(float seconds) { segundos = seconds; }
	}

	public class WaitForEndOfFrame { }

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute { }

	public class TextAsset : Object
	{
		public string text;
	}

	/// <summary>Assets are the files under Resources beside the program.</summary>
	public static class Resources
	{
		/// <summary>
		/// Only reads &lt;path&gt;.txt as a TextAsset, so any other T makes the cast throw; Unity
		/// loads other asset types too.
		/// </summary>
		public static T Load<T>(string path) where T : Object
		{
			string fichero = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", path + ".txt");
			return File.Exists(fichero) ? (T)(Object)new TextAsset { name = path, text = File.ReadAllText(fichero) } : null;
		}

		public static void UnloadUnusedAssets() { }
	}

	public enum TextureFormat { RGBA32, DXT5 }

	/// <summary>Pixels kept in a System.Drawing bitmap; row 0 is the bottom one, as in Unity.</summary>
	public class Texture2D : Object
	{
		Bitmap imagen;
		public int width { get { return imagen.Width; } }
		public int height { get { return imagen.Height; } }

		public Texture2D(int width, int height) { imagen = new Bitmap(width, height); }
		/// <summary>
		/// Format and mipmap are ignored here.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }

		public bool LoadImage(byte[] data)
		{
			try
			{
				using (var flujo = new MemoryStream(data))
				using (var leida = System.Drawing.Image.FromStream(flujo))
					imagen = new Bitmap(leida);
				return true;
			}
			catch (ArgumentException)
			{
				return false;
			}
		}

		public byte[] EncodeToPNG()
		{
			using (var flujo = new MemoryStream())
			{
				imagen.Save(flujo, ImageFormat.Png);
				return flujo.ToArray();
			}
		}

		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			var colores = new Color[blockWidth * blockHeight];
			for (int i = 0; i < colores.Length; i++)
			{
				System.Drawing.Color c = imagen.GetPixel(x + i % blockWidth, height - 1 - (y + i / blockWidth));
				colores[i] = new Color(c.R / 255f, c.G / 255f, c.B / 255f, c.A / 255f);
			}
			return colores;
		}

		public void SetPixels(Color[] colores)
		{
			for (int i = 0; i < colores.Length; i++)
			{
				Color c = colores[i];
				imagen.SetPixel(i % width, height - 1 - i / width, System.Drawing.Color.FromArgb((int)(c.a * 255), (int)(c.r * 255), (int)(c.g * 255), (int)(c.b * 255)));
			}
		}

		/// <summary>
		/// Empty here, because SetPixels writes to the bitmap at once; Unity needs Apply to upload
		/// the changes.
		/// </summary>
		public void Apply() { }
	}

	public class Sprite : Object
	{
		public Texture2D texture;
		public Rect rect, textureRect;

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite { texture = texture, rect = rect, textureRect = rect };
		}
	}
}
