// Stand-in for Unity's built-in components and assets (UnityEngine): camera, animator, navigation,
// audio and rendering hold values only; Resources reads the Resources folder beside the build output;
// WWW makes a real HTTP GET.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        /// <summary>The enabled Camera on an active object tagged MainCamera.</summary>
        public static Camera main
        {
            get { return World.Find<Camera>(false).Find(c => c.enabled && c.CompareTag("MainCamera")); }
        }
    }

    public class AnimationClip : Object
    {
        public float length;
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips = new AnimationClip[0];
    }

    /// <summary>Records what it is told; there is no playback and there are no animation events.</summary>
    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        public string LastTrigger;
        public int CurrentState;

        public static int StringToHash(string name)
        {
            unchecked
            {
                int hash = (int)2166136261;
                foreach (char c in name) hash = (hash ^ c) * 16777619;
                return hash;
            }
        }

        public void CrossFade(int stateNameHash, float transitionDuration) { CurrentState = stateNameHash; }
        public void SetTrigger(string name) { LastTrigger = name; }
    }

    public struct NavMeshTriangulation
    {
        public Vector3[] vertices;
        public int[] indices;
    }

    public static class NavMesh
    {
        /// <summary>The baked NavMesh, set by the host.</summary>
        public static NavMeshTriangulation Baked;

        public static NavMeshTriangulation CalculateTriangulation() { return Baked; }
    }

    /// <summary>Moves straight toward its destination at its speed each frame, facing where it goes.</summary>
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float angularSpeed = 120f;
        public float radius = 0.5f;
        public float height = 2f;
        [NonSerialized] Vector3 Destination;
        [NonSerialized] bool Stopped, HasPath;

        public Vector3 destination { get { return Destination; } set { SetDestination(value); } }
        public bool hasPath { get { return HasPath; } }
        /// <summary>
        /// True for any active, enabled agent, whether or not NavMesh.Baked has triangles; Unity
        /// checks that the agent stands on the NavMesh.
        /// </summary>
        public bool isOnNavMesh { get { return isActiveAndEnabled; } }
        public float remainingDistance { get { return HasPath ? Way().magnitude : 0f; } }

        /// <summary>The way left on the ground: the agent keeps its height on the NavMesh.</summary>
        Vector3 Way()
        {
            Vector3 way = Destination - transform.position;
            way.y = 0f;
            return way;
        }

        /// <summary>
        /// Always true and no path is computed; the agent later walks straight to the target, even
        /// off the NavMesh.
        /// </summary>
        public bool SetDestination(Vector3 target)
        {
            Destination = target;
            HasPath = true;
            return true;
        }

        public void Stop() { Stopped = true; }
        public void Resume() { Stopped = false; }

        internal void Move(float deltaTime)
        {
            if (!isActiveAndEnabled || Stopped || !HasPath) return;
            Vector3 way = Way();
            // The agent faces its way at once; angularSpeed does not limit the turn as it does in
            // Unity.
            if (way != Vector3.zero) transform.rotation = Quaternion.LookRotation(way);
            transform.position = Vector3.MoveTowards(transform.position, transform.position + way, speed * deltaTime);
            if (Way() == Vector3.zero) HasPath = false;
        }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public Audio.AudioMixerGroup outputAudioMixerGroup;
        public float spatialBlend = 1f;
        public bool bypassEffects, bypassListenerEffects, bypassReverbZones, loop;
        public float time;
        public float volume = 1f;
        public bool isPlaying;
        public AudioClip LastPlayed;

        public void Play()
        {
            // Nothing here advances time or clears isPlaying when the clip would end, unlike
            // Unity's AudioSource.
            isPlaying = clip != null;
            LastPlayed = clip;
        }

        public void PlayOneShot(AudioClip oneShot) { LastPlayed = oneShot; }
    }

    public class Sprite : Object
    {
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> Floats = new Dictionary<string, float>();

        public void SetFloat(string name, float value) { Floats[name] = value; }
        public float GetFloat(string name) { return Floats.TryGetValue(name, out float value) ? value : 0f; }
    }

    public class SkinnedMeshRenderer : Component
    {
        public Transform rootBone;
        [NonSerialized] Material Instance;

        public Material material { get { return Instance = Instance ?? new Material { name = name + " (Instance)" }; } set { Instance = value; } }
    }

    public class ParticleSystem : Component
    {
        public float startSize = 1f;
    }

    public class LightProbeGroup : Behaviour
    {
        public Vector3[] probePositions = new Vector3[0];
    }

    public class LightProbes : Object
    {
        public Rendering.SphericalHarmonicsL2[] bakedProbes = new Rendering.SphericalHarmonicsL2[0];
        public Vector3[] positions = new Vector3[0];
    }

    public static class LightmapSettings
    {
        /// <summary>The baked probes, set by the host.</summary>
        public static LightProbes lightProbes;
    }

    public class TextAsset : Object
    {
        public string text;
    }

    /// <summary>The Resources folder beside the build output, and assets the host adds in code.</summary>
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> Assets = new Dictionary<string, Object>();

        static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        public static Object Load(string path)
        {
            if (Assets.TryGetValue(path, out Object asset)) return asset;
            string folder = Path.Combine(Root, Path.GetDirectoryName(path));
            if (!Directory.Exists(folder)) return null;
            foreach (string file in Directory.GetFiles(folder, Path.GetFileName(path) + ".*"))
                return Assets[path] = Read(file);
            return null;
        }

        public static Object[] LoadAll(string path)
        {
            string folder = Path.Combine(Root, path);
            if (Directory.Exists(folder))
                foreach (string file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
                    Load(Path.GetRelativePath(Root, Path.ChangeExtension(file, null)).Replace('\\', '/'));
            List<Object> all = new List<Object>();
            foreach (KeyValuePair<string, Object> asset in Assets)
                if (asset.Key.StartsWith(path + "/") && asset.Value != null) all.Add(asset.Value);
            return all.ToArray();
        }

        /// <summary>Adds an asset in code, as a prefab or imported file would be; a GameObject leaves the scene.</summary>
        public static void Add(string path, Object asset)
        {
            if (asset is GameObject go) MakeAsset(go);
            asset.IsAsset = true;
            Assets[path] = asset;
        }

        static void MakeAsset(GameObject go)
        {
            go.IsAsset = true;
            World.Objects.Remove(go);
            foreach (Component c in go.Components) c.IsAsset = true;
            foreach (Transform child in go.transform.Children) MakeAsset(child.gameObject);
        }

        /// <summary>Scene objects, inactive ones too, and loaded assets.</summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            List<T> found = World.Find<T>(true);
            foreach (Object asset in Assets.Values)
            {
                if (asset is GameObject go) World.Collect(go, true, found);
                else if (asset is T t) found.Add(t);
            }
            return found.ToArray();
        }

        static Object Read(string file)
        {
            string name = Path.GetFileNameWithoutExtension(file);
            Object asset;
            switch (Path.GetExtension(file))
            {
                case ".controller":
                    List<AnimationClip> clips = new List<AnimationClip>();
                    // Not Unity's YAML: each line with exactly two words gives a clip and its
                    // length in seconds, as in Run 0.8; other lines are skipped.
                    foreach (string line in File.ReadAllLines(file))
                    {
                        string[] parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                        if (parts.Length == 2) clips.Add(new AnimationClip { name = parts[0], length = float.Parse(parts[1], CultureInfo.InvariantCulture) });
                    }
                    asset = new RuntimeAnimatorController { animationClips = clips.ToArray() };
                    break;
                case ".physicMaterial":
                    asset = new PhysicMaterial();
                    break;
                case ".prefab":
                    // A prefab saved inactive says so as Unity's prefab files do.
                    GameObject go = new GameObject(name);
                    go.ActiveSelf = !File.ReadAllText(file).Contains("m_IsActive: 0");
                    MakeAsset(go);
                    // Only the name and active flag come from the file; no components or children
                    // are read, unlike Unity, which loads the whole saved hierarchy.
                    asset = go;
                    break;
                default:
                    asset = new TextAsset { text = File.ReadAllText(file) };
                    break;
            }
            asset.name = name;
            asset.IsAsset = true;
            return asset;
        }
    }

    /// <summary>A real HTTP GET in the background; text is empty on failure. The environment setting
    /// WWW_HOST (for instance http://127.0.0.1:8080) sends every request to that host instead.</summary>
    public class WWW : IDisposable
    {
        /// <summary>
        /// Requests fail after ten seconds with the timeout's message in error; Unity's WWW sets no
        /// timeout of its own.
        /// </summary>
        static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        public string text = string.Empty;
        public string error;
        public bool isDone;

        public WWW(string url)
        {
            string host = Environment.GetEnvironmentVariable("WWW_HOST");
            if (!string.IsNullOrEmpty(host)) url = host.TrimEnd('/') + new Uri(url).PathAndQuery;
            Task.Run(async () =>
            {
                try
                {
                    text = await Client.GetStringAsync(url);
                }
                catch (Exception e)
                {
                    error = e.Message;
                }
                isDone = true;
            });
        }

        /// <summary>
        /// Disposing leaves a running request to finish; Unity's WWW aborts an ongoing download.
        /// </summary>
        public void Dispose() { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SpaceAttribute : Attribute
    {
        public SpaceAttribute(float height) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public class RequireComponent : Attribute
    {
        public readonly Type Type;
        public RequireComponent(Type type) { Type = type; }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
    }
}

namespace UnityEngine.Rendering
{
    public struct SphericalHarmonicsL2
    {
        /// <summary>
        /// Unlike Unity's struct, which holds its 27 floats by value, copies of this one share the
        /// array once it exists, so a write through one copy shows in the others; a copy made
        /// before the first write gets its own array.
        /// </summary>
        float[] Coefficients;

        public float this[int rgb, int coefficient]
        {
            get { return Coefficients == null ? 0f : Coefficients[rgb * 9 + coefficient]; }
            set
            {
                Coefficients = Coefficients ?? new float[27];
                Coefficients[rgb * 9 + coefficient] = value;
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>There are no scene loads here: Engine.Clear stands in for one.</summary>
    public static class SceneManager
    {
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = string.Empty;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Button : MonoBehaviour
    {
        public bool interactable = true;
    }
}
