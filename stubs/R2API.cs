// Small working replacement of R2API (the modding API that the plugins depend on): only the parts that they call.
using System;
using System.Reflection;
using RoR2;
using UnityEngine;

namespace R2API
{
    public static class R2API
    {
        public const string PluginGUID = "com.bepis.r2api";
    }

    // only named as submodules
    public static class PrefabAPI
    {
    }

    public static class SurvivorAPI
    {
    }

    public static class LoadoutAPI
    {
        public struct SkinDefInfo
        {
            public SkinDef[] BaseSkins;
            public Sprite Icon;
            public string NameToken;
            public string UnlockableName;
            public GameObject RootObject;
            public SkinDef.GameObjectActivation[] GameObjectActivations;
            public SkinDef.MeshReplacement[] MeshReplacements;
            public CharacterModel.RendererInfo[] RendererInfos;
            public SkinDef.ProjectileGhostReplacement[] ProjectileGhostReplacements;
            public SkinDef.MinionSkinReplacement[] MinionSkinReplacements;
            public string Name;
        }

        public static SkinDef CreateNewSkinDef(SkinDefInfo skin)
        {
            return new SkinDef
            {
                name = skin.Name,
                baseSkins = skin.BaseSkins,
                icon = skin.Icon,
                nameToken = skin.NameToken,
                unlockableName = skin.UnlockableName,
                rootObject = skin.RootObject,
                gameObjectActivations = skin.GameObjectActivations,
                meshReplacements = skin.MeshReplacements,
                rendererInfos = skin.RendererInfos,
                projectileGhostReplacements = skin.ProjectileGhostReplacements,
                minionSkinReplacements = skin.MinionSkinReplacements,
            };
        }

        // a square icon in which each pixel takes the colour of the side that it is nearest to
        public static Sprite CreateSkinIcon(Color top, Color right, Color bottom, Color left)
        {
            const int size = 16;
            var texture = new Texture2D(size, size);
            for (int x = 0; x < size; x++)
            {
                for (int y = 0; y < size; y++)
                {
                    int fromCentreX = 2 * x - (size - 1);
                    int fromCentreY = 2 * y - (size - 1);
                    if (Math.Abs(fromCentreY) >= Math.Abs(fromCentreX))
                    {
                        texture.SetPixel(x, y, fromCentreY > 0 ? top : bottom);
                    }
                    else
                    {
                        texture.SetPixel(x, y, fromCentreX > 0 ? right : left);
                    }
                }
            }
            return new Sprite { texture = texture };
        }
    }

    public static class LanguageAPI
    {
        // a text for every language
        public static void Add(string key, string value)
        {
            Language.texts[(null, key)] = value;
        }

        public static void Add(string key, string value, string language)
        {
            Language.texts[(language, key)] = value;
        }
    }

    public static class ResourcesAPI
    {
        // Resources.Load("@Prefix:path") then loads path from this provider's bundle
        public static void AddProvider(AssetBundleResourcesProvider provider)
        {
            Resources.providerBundles[provider.ModPrefix] = provider.bundle;
        }
    }

    public class AssetBundleResourcesProvider
    {
        internal readonly AssetBundle bundle;

        public AssetBundleResourcesProvider(string prefix, AssetBundle bundle)
        {
            ModPrefix = prefix;
            this.bundle = bundle;
        }

        public string ModPrefix { get; }
    }
}

namespace R2API.Utils
{
    public enum CompatibilityLevel
    {
        /// <summary>
        /// This stub has only this level, while R2API also has EveryoneMustHaveMod.
        /// </summary>
        NoNeedForSync
    }

    public enum VersionStrictness
    {
        DifferentModVersionsAreOk,
        EveryoneNeedSameModVersion
    }

    public class NetworkCompatibility : Attribute
    {
        /// <summary>
        /// Both arguments are ignored here, whereas R2API keeps them and reads them when it builds
        /// its list of mods for network compatibility.
        /// </summary>
        public NetworkCompatibility(CompatibilityLevel compatibility, VersionStrictness versionStrictness)
        {
        }
    }

    public class R2APISubmoduleDependency : Attribute
    {
        /// <summary>
        /// The names are ignored, so every part of this stub is always available, while R2API loads
        /// only the submodules that plugins request this way.
        /// </summary>
        public R2APISubmoduleDependency(params string[] submoduleName)
        {
        }
    }

    // a type's static fields, private ones too
    public static class Reflection
    {
        private const BindingFlags StaticFields = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        public static T GetFieldValue<T>(this Type staticType, string fieldName)
        {
            return (T)staticType.GetField(fieldName, StaticFields).GetValue(null);
        }

        public static void SetFieldValue<T>(this Type staticType, string fieldName, T value)
        {
            staticType.GetField(fieldName, StaticFields).SetValue(null, value);
        }
    }
}
