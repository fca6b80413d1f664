// Stand-in for the Unity engine's assets and rendering/audio components (no renderer, no sound, no physics):
// Resources.Load(path) reads Resources/<path>.* beside the program as a TextAsset; Resources.Load<T>(path) answers a
// blank placeholder of T (the game loads only art that way, and no art is shipped); Sprite/Material/Shader/AudioClip
// are blank assets; Renderer/Animator/AudioSource/Light keep the values set on them; Physics.Linecast hits nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    /// <summary>Loads assets from the Resources folder beside the program.</summary>
    public static class Resources
    {
        private static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

        /// <summary>The file Resources/&lt;path&gt;.* as a TextAsset; null when no such file exists.</summary>
        public static Object Load(string path)
        {
            string file = FindFile(path);
            if (file == null) return null;
            return Cached(path, typeof(TextAsset), () => new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file) });
        }

        /// <summary>A blank placeholder asset of the type (a placeholder prefab for GameObject), one per path.</summary>
        public static T Load<T>(string path) where T : Object
        {
            return (T)Cached(path, typeof(T), () => SceneBuilder.NewAsset(typeof(T), path.Substring(path.LastIndexOf('/') + 1)));
        }

        /// <summary>Nothing to unload; the operation is done at once.</summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            return new AsyncOperation { m_IsDone = true };
        }

        internal static void ClearCache()
        {
            s_Cache.Clear();
        }

        private static Object Cached(string path, Type type, Func<Object> make)
        {
            string key = type.FullName + ":" + path;
            if (s_Cache.TryGetValue(key, out Object o) && !Object.IsNull(o)) return o;
            o = make();
            s_Cache[key] = o;
            return o;
        }

        private static string FindFile(string path)
        {
            string full = Path.Combine(AppContext.BaseDirectory, "Resources", path.Replace('/', Path.DirectorySeparatorChar));
            string dir = Path.GetDirectoryName(full);
            string name = Path.GetFileName(full);
            if (!Directory.Exists(dir)) return null;
            foreach (string f in Directory.GetFiles(dir, name + ".*"))
            {
                if (Path.GetFileNameWithoutExtension(f) == name && !f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase)) return f;
            }
            return null;
        }
    }

    /// <summary>A text file asset.</summary>
    public class TextAsset : Object
    {
        private readonly byte[] m_Bytes;

        public TextAsset() : this(new byte[0])
        {
        }

        internal TextAsset(byte[] bytes)
        {
            m_Bytes = bytes;
        }

        /// <summary>The file's contents decoded as UTF-8.</summary>
        public string text
        {
            get
            {
                int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
            }
        }

        /// <summary>The file's raw bytes.</summary>
        public byte[] bytes
        {
            get { return m_Bytes; }
        }
    }

    /// <summary>A blank sprite asset.</summary>
    public class Sprite : Object
    {
    }

    /// <summary>A blank audio clip asset (no sound).</summary>
    public class AudioClip : Object
    {
    }

    /// <summary>A shader, known by name only.</summary>
    public class Shader : Object
    {
    }

    /// <summary>A material: a name, a colour and a shader.</summary>
    public class Material : Object
    {
        /// <summary>The main colour.</summary>
        public Color color = Color.white;

        /// <summary>The shader (a blank "Standard" one by default).</summary>
        public Shader shader = new Shader { name = "Standard" };

        internal Material()
        {
        }
    }

    /// <summary>Draws an object (nothing is drawn): keeps its material.</summary>
    public class Renderer : Component
    {
        private Material m_Material;

        /// <summary>The material (a blank one is made on first use).</summary>
        public Material material
        {
            get
            {
                if (m_Material == null) m_Material = new Material { name = name };
                return m_Material;
            }
            set { m_Material = value; }
        }
    }

    /// <summary>Draws a mesh (nothing is drawn).</summary>
    public class MeshRenderer : Renderer
    {
    }

    /// <summary>Plays animation states (no animation runs): keeps the speed.</summary>
    public class Animator : Behaviour
    {
        /// <summary>Playback speed.</summary>
        public float speed = 1f;

        /// <summary>Plays a state (nothing to animate).</summary>
        public void Play(string stateName)
        {
        }

        /// <summary>Cross-fades to a state (nothing to animate).</summary>
        public void CrossFade(string stateName, float normalizedTransitionDuration)
        {
        }
    }

    /// <summary>Plays audio clips (no sound): keeps the clip, volume, pitch and whether it is playing.</summary>
    public class AudioSource : Behaviour
    {
        /// <summary>The clip played by Play.</summary>
        public AudioClip clip;

        /// <summary>Volume 0..1.</summary>
        public float volume = 1f;

        /// <summary>Pitch.</summary>
        public float pitch = 1f;

        private bool m_Playing;

        /// <summary>True after Play until Stop or Pause.</summary>
        public bool isPlaying
        {
            get { return m_Playing; }
        }

        public void Play() { m_Playing = true; }
        public void Stop() { m_Playing = false; }
        public void Pause() { m_Playing = false; }
        public void UnPause() { m_Playing = true; }

        /// <summary>Plays a clip once on top (nothing to hear).</summary>
        public void PlayOneShot(AudioClip oneShot, float volumeScale)
        {
        }
    }

    /// <summary>A light (nothing is lit): keeps its intensity and range.</summary>
    public class Light : Behaviour
    {
        public float intensity = 1f;
        public float range = 10f;
    }

    /// <summary>A particle effect (no particles).</summary>
    public class ParticleSystem : Component
    {
    }

    /// <summary>Static batching is a drawing optimisation: nothing to do without a renderer.</summary>
    public static class StaticBatchingUtility
    {
        public static void Combine(GameObject staticBatchRoot)
        {
        }
    }

    /// <summary>Whether queries hit trigger colliders.</summary>
    public enum QueryTriggerInteraction
    {
        Ignore = 1,
    }

    /// <summary>No physics engine: nothing is ever hit.</summary>
    public static class Physics
    {
        /// <summary>Always false: there are no colliders.</summary>
        public static bool Linecast(Vector3 start, Vector3 end, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            return false;
        }
    }

    /// <summary>Layer names: each new name gets the next user layer (8..31).</summary>
    public struct LayerMask
    {
        private static readonly Dictionary<string, int> s_Layers = new Dictionary<string, int>();

        /// <summary>The layer index of the name (-1 once all 24 user layers are taken).</summary>
        public static int NameToLayer(string layerName)
        {
            if (s_Layers.TryGetValue(layerName, out int i)) return i;
            int next = 8 + s_Layers.Count;
            if (next > 31) return -1;
            s_Layers[layerName] = next;
            return next;
        }
    }
}
