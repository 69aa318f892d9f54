// Stand-in for the Unity engine parts the game touches: input, logging, camera, sprites, 2D
// colliders and point tests, sound (no device: logged), the leaderboard (no signed-in player) and
// PlayerPrefs (a text file, so a second run is a returning player).
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class HideInInspector : System.Attribute { }

    public static class Debug
    {
        public static void Log(object message) => System.Console.WriteLine(message);
    }

    public static class Input
    {
        public static Vector3 mousePosition;
        internal static bool held, wasHeld, down, up;

        /// <summary>
        /// Both ignore the button number in this stub, unlike Unity, which tracks each mouse button
        /// separately.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => down;
        public static bool GetMouseButtonUp(int button) => up;
    }

    // One world unit a screen pixel.
    public class Camera : Behaviour
    {
        /// <summary>
        /// Returns any Camera found in this stub, unlike Unity, which takes the first enabled
        /// camera tagged MainCamera.
        /// </summary>
        public static Camera main => Object.FindObjectOfType<Camera>();

        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
        public Ray ScreenPointToRay(Vector3 position) => new Ray(position, new Vector3(0, 0, 1));
    }

    public class SpriteRenderer : Behaviour
    {
        public Color color;
    }

    public class BoxCollider2D : Behaviour
    {
        public Vector2 size = new Vector2(1, 1);

        /// <summary>
        /// Ignores the transform's rotation and the collider's offset, unlike Unity's 2D point
        /// tests.
        /// </summary>
        internal bool Contains(Vector2 point)
        {
            Vector3 centre = transform.position, scale = transform.lossyScale;
            return System.Math.Abs(point.x - centre.x) <= size.x * System.Math.Abs(scale.x) / 2
                && System.Math.Abs(point.y - centre.y) <= size.y * System.Math.Abs(scale.y) / 2;
        }
    }

    public struct RaycastHit2D
    {
        public BoxCollider2D collider;

        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        public static BoxCollider2D[] OverlapPointAll(Vector2 point) =>
            ((BoxCollider2D[])Object.FindObjectsOfType(typeof(BoxCollider2D))).Where(c => c.enabled && c.Contains(point)).ToArray();

        /// <summary>
        /// Tests only the origin point and ignores the direction, unlike Unity, which casts along
        /// the direction.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) => new RaycastHit2D { collider = OverlapPointAll(origin).FirstOrDefault() };

        public static RaycastHit2D GetRayIntersection(Ray ray, float distance) => Raycast(ray.origin, Vector2.zero);
    }

    public struct Ray
    {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
    }

    public struct RaycastHit { }

    // There are no 3D colliders in the game.
    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = default;
            return false;
        }
    }

    public class AudioSource : Behaviour
    {
        public void Play() => Debug.Log("Sound: " + gameObject.name);
    }

    public static class Social
    {
        public static void ReportScore(long score, string board, System.Action<bool> callback) => callback(false);
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> prefs;

        static string FilePath => System.Environment.GetEnvironmentVariable("PLAYERPREFS") ?? "playerprefs.txt";

        static Dictionary<string, string> Prefs => prefs ??= File.Exists(FilePath)
            ? File.ReadAllLines(FilePath).Select(l => l.Split('\t')).ToDictionary(p => p[0], p => p[1])
            : new Dictionary<string, string>();

        public static int GetInt(string key, int defaultValue = 0) => Prefs.TryGetValue(key, out string v) ? int.Parse(v) : defaultValue;

        /// <summary>
        /// Writes the file on every change, unlike Unity, which writes to disk on Save or when the
        /// application quits.
        /// </summary>
        public static void SetInt(string key, int value)
        {
            Prefs[key] = value.ToString();
            Save();
        }

        public static bool HasKey(string key) => Prefs.ContainsKey(key);

        public static void DeleteKey(string key)
        {
            Prefs.Remove(key);
            Save();
        }

        public static void DeleteAll()
        {
            Prefs.Clear();
            Save();
        }

        public static void Save() => File.WriteAllLines(FilePath, Prefs.Select(p => p.Key + "\t" + p.Value));
    }
}

namespace UnityEngine.SceneManagement { }

namespace ExtraTools.Sets { }
