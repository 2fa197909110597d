// Stand-in for Unity: input, camera, settings, scenes, and the parts that are drawn or heard in Unity, which here
// keep their state only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum KeyCode { Escape = 27 }

    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 position, deltaPosition;
    }

    // Set by the host each frame.
    public static class Input
    {
        public static Vector3 mousePosition;
        public static Touch[] touches = new Touch[0];
        public static KeyCode? keyDown;

        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => touches[index];
        public static bool GetKeyDown(KeyCode key) => keyDown == key;
    }

    // A pinhole camera looking along +z at a screen of 800 x 480 pixels; fieldOfView is vertical.
    public class Camera : Behaviour
    {
        const float width = 800, height = 480;
        public float fieldOfView = 60;

        public static Camera main => Host.objects.Where(g => g.tag == "MainCamera" && g.activeInHierarchy).Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c);

        float PixelsPerUnit(float depth) => height / 2 / (float)Math.Tan(fieldOfView * Math.PI / 360) / depth;

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            float k = PixelsPerUnit(p.z - c.z);
            return new Vector3(width / 2 + (p.x - c.x) * k, height / 2 + (p.y - c.y) * k, p.z - c.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            Vector3 c = transform.position;
            float k = PixelsPerUnit(s.z);
            return new Vector3(c.x + (s.x - width / 2) / k, c.y + (s.y - height / 2) / k, c.z + s.z);
        }
    }

    // Kept in a plain file in the working directory, so progress outlives the program.
    public static class PlayerPrefs
    {
        const string file = "PlayerPrefs.txt";
        internal static Dictionary<string, int> values;

        static Dictionary<string, int> Values => values ??= File.Exists(file)
            ? File.ReadAllLines(file).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
            : new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out int v) ? v : defaultValue;

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
            // The whole file is rewritten on every SetInt, where Unity keeps changes in memory
            // until PlayerPrefs.Save or quitting.
            File.WriteAllLines(file, values.Select(p => p.Key + "=" + p.Value));
        }
    }

    public static class Application
    {
        public static void Quit() => Host.quit = true;
        /// <summary>
        /// The address is only printed to the console; Unity opens it.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("OpenURL " + url);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public string sortingLayerName;
        public int sortingOrder;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = new Color(1, 1, 1);
    }

    public class Sprite : Object { }

    public class LineRenderer : Renderer
    {
        readonly Vector3[] positions = new Vector3[2];

        public void SetPosition(int index, Vector3 position) => positions[index] = position;
    }

    public class TrailRenderer : Renderer { }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;

        /// <summary>
        /// Play does nothing in this stub, while Unity's AudioSource.Play starts the clip.
        /// </summary>
        public void Play() { }
    }

    public static class AudioListener
    {
        public static float volume = 1;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying;

        public void Play() => isPlaying = true;
    }

    // Plays for its clip's length after Play, or after its object appears.
    public class Animation : Behaviour
    {
        public float length = 1;
        double end;

        public bool isPlaying => Host.time < end;
        public void Play() => end = Host.time + length;
        void Awake() => Play();
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text;
        public int fontSize = 14;
        public Color color;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
        public string name;
    }

    public static class SceneManager
    {
        public static int sceneCountInBuildSettings => Host.scenes.Count;
        public static Scene GetActiveScene() => new Scene { buildIndex = Host.scene, name = Host.scenes[Host.scene].name };
        public static void LoadScene(int sceneBuildIndex) => Host.pendingScene = sceneBuildIndex;
    }
}
