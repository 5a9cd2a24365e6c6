// Stand-in for Unity (the engine): only the objects, components, asset bundles and logging that the plugins and the host use.
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's Object, this class overloads neither == nor Destroy, so comparing it with
    /// null is a plain reference check.
    /// </summary>
    public class Object
    {
        public string name { get; set; }
    }

    public class GameObject : Object
    {
        private readonly List<Component> components = new List<Component>();
        internal readonly List<GameObject> children = new List<GameObject>();

        public GameObject(string name)
        {
            this.name = name;
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        // creates the component and calls its Awake, private or not, as Unity does
        public Component AddComponent(Type componentType)
        {
            var component = (Component)Activator.CreateInstance(componentType);
            component.gameObject = this;
            components.Add(component);
            var awake = componentType.GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (awake != null)
            {
                awake.Invoke(component, null);
            }
            return component;
        }

        public T GetComponentInChildren<T>()
        {
            // Passing true also searches inactive objects, where Unity's parameterless overload
            // skips them.
            return GetComponentsInChildren<T>(true).FirstOrDefault();
        }

        // this object's components, then each child's, in hierarchy order
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return components.OfType<T>().Concat(children.SelectMany(child => child.GetComponentsInChildren<T>(includeInactive))).ToArray();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
    }

    public class MonoBehaviour : Component
    {
    }

    public class Renderer : Component
    {
    }

    public class Mesh : Object
    {
    }

    public class Material : Object
    {
        public Shader shader { get; set; }
    }

    public class Shader : Object
    {
        public static Shader Find(string name)
        {
            // Any name gives a new shader in this stub, while Unity returns null for a shader that
            // it can't find.
            return new Shader { name = name };
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture;
    }

    public class Texture2D : Object
    {
        private readonly Color[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public int width { get; }

        public int height { get; }

        public void SetPixel(int x, int y, Color color)
        {
            pixels[y * width + x] = color;
        }

        public Color GetPixel(int x, int y)
        {
            // Out-of-range coordinates index the array directly here, while Unity clamps or
            // repeats them by the texture's wrap mode.
            return pixels[y * width + x];
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color red { get { return new Color(1f, 0f, 0f, 1f); } }
        public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f, 1f); } }
        public static Color cyan { get { return new Color(0f, 1f, 1f, 1f); } }
        public static Color black { get { return new Color(0f, 0f, 0f, 1f); } }
        public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
        }
    }

    public static class Debug
    {
        public static void LogWarning(object message)
        {
            Console.WriteLine("[Warning] " + message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("[Error] " + message);
        }
    }

    // A placeholder bundle is a text file listing the asset paths that it holds, one a line.
    public class AssetBundle : Object
    {
        private HashSet<string> assetPaths;

        public static AssetBundle LoadFromStream(Stream stream)
        {
            var lines = new StreamReader(stream).ReadToEnd().Split('\n');
            return new AssetBundle { assetPaths = new HashSet<string>(lines.Select(line => line.Trim())) };
        }

        // a blank asset named by its path, or null where the bundle doesn't hold that path
        public T LoadAsset<T>(string name) where T : Object, new()
        {
            return assetPaths.Contains(name) ? new T { name = name } : null;
        }
    }

    public static class Resources
    {
        // R2API's ResourcesAPI hooks Load: a "@Prefix:path" is looked up in the bundle of the provider registered under that prefix
        internal static readonly Dictionary<string, AssetBundle> providerBundles = new Dictionary<string, AssetBundle>();

        public static T Load<T>(string path) where T : Object, new()
        {
            var prefixAndPath = path.Split(new[] { ':' }, 2);
            // A path with no colon or no registered prefix throws in this stub, whereas Unity's
            // Resources.Load returns null for an asset it doesn't find.
            return providerBundles[prefixAndPath[0]].LoadAsset<T>(prefixAndPath[1]);
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        On = 1
    }
}
