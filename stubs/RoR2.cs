// Stand-in for Risk of Rain 2 (the game), with only the Huntress: the skin types, the body and survivor catalogs
// with their On.RoR2 hooks, and the game's language texts.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;

namespace RoR2
{
    public class SkinDef : UnityEngine.Object
    {
        public SkinDef[] baseSkins;
        public Sprite icon;
        public string nameToken;
        public string unlockableName;
        public GameObject rootObject;
        public GameObjectActivation[] gameObjectActivations;
        public MeshReplacement[] meshReplacements;
        public CharacterModel.RendererInfo[] rendererInfos;
        public ProjectileGhostReplacement[] projectileGhostReplacements;
        public MinionSkinReplacement[] minionSkinReplacements;

        public struct GameObjectActivation
        {
        }

        public struct MeshReplacement
        {
            public Mesh mesh;
            public Renderer renderer;
        }

        public struct ProjectileGhostReplacement
        {
        }

        public struct MinionSkinReplacement
        {
        }
    }

    public class CharacterModel
    {
        public struct RendererInfo
        {
            public Renderer renderer;
            public Material defaultMaterial;
            public ShadowCastingMode defaultShadowCastingMode;
            public bool ignoreOverlays;
        }
    }

    public class ModelSkinController : MonoBehaviour
    {
        public SkinDef[] skins;
    }

    public static class BodyCatalog
    {
        private static GameObject[] bodyPrefabs;

        // each body's skins, by body index: the loadout reads them here
        private static SkinDef[][] skins;

        // the game's catalog set-up calls this; it runs through the hooks added to On.RoR2.BodyCatalog.Init
        public static void Init()
        {
            On.RoR2.BodyCatalog.Invoke(BuildBodies);
        }

        // HuntressBody: its model holds the skin controller, with the default and mastery skins, and twelve renderers
        private static void BuildBodies()
        {
            var body = new GameObject("HuntressBody");
            var model = new GameObject("mdlHuntress");
            body.children.Add(model);
            var skinController = (ModelSkinController)model.AddComponent(typeof(ModelSkinController));
            skinController.skins = new[]
            {
                new SkinDef { name = "skinHuntressDefault", nameToken = "HUNTRESS_DEFAULT_SKIN_NAME" },
                new SkinDef { name = "skinHuntressAlt", nameToken = "HUNTRESS_MASTERY_SKIN_NAME" },
            };
            for (int i = 0; i < 12; i++)
            {
                model.AddComponent(typeof(Renderer));
            }
            bodyPrefabs = new[] { body };
            skins = new[] { skinController.skins };
        }

        public static GameObject FindBodyPrefab(string bodyName)
        {
            return bodyPrefabs.FirstOrDefault(bodyPrefab => bodyPrefab.name == bodyName);
        }

        public static int FindBodyIndex(GameObject bodyObject)
        {
            return Array.IndexOf(bodyPrefabs, bodyObject);
        }

        public static SkinDef[] GetBodySkins(int bodyIndex)
        {
            return skins[bodyIndex];
        }
    }

    public enum SurvivorIndex
    {
        Huntress
    }

    public class SurvivorDef
    {
        public GameObject bodyPrefab;
    }

    public static class SurvivorCatalog
    {
        private static SurvivorDef[] survivorDefs;

        // the game's catalog set-up calls this after BodyCatalog.Init; it runs through the hooks added to On.RoR2.SurvivorCatalog.Init
        public static void Init()
        {
            On.RoR2.SurvivorCatalog.Invoke(BuildSurvivors);
        }

        private static void BuildSurvivors()
        {
            survivorDefs = new[] { new SurvivorDef { bodyPrefab = BodyCatalog.FindBodyPrefab("HuntressBody") } };
        }

        public static SurvivorDef GetSurvivorDef(SurvivorIndex survivorIndex)
        {
            return survivorDefs[(int)survivorIndex];
        }
    }

    public static class Language
    {
        private const string currentLanguageName = "en";

        // texts by (language, token); the texts given for every language are under a null language
        internal static readonly Dictionary<(string, string), string> texts = new Dictionary<(string, string), string>();

        public static string GetString(string token)
        {
            string text;
            if (texts.TryGetValue((currentLanguageName, token), out text) || texts.TryGetValue((null, token), out text))
            {
                return text;
            }
            return token;
        }
    }
}

namespace RoR2.Skills
{
    // HuntressAlt.cs imports this namespace; nothing of it is used
    public class SkillDef
    {
    }
}

// The game's hooks (MonoMod's On.RoR2): a hook is handed orig, which runs the rest of the chain and the game's own method.
namespace On.RoR2
{
    internal static class HookChain
    {
        // the last hook added runs first; wrap hands a hook the rest of the chain as its orig
        internal static void Run<THook>(THook hooks, Action original, Func<THook, Action, Action> wrap) where THook : Delegate
        {
            Action chain = original;
            foreach (THook hook in hooks?.GetInvocationList() ?? new Delegate[0])
            {
                chain = wrap(hook, chain);
            }
            chain();
        }
    }

    public static class BodyCatalog
    {
        public delegate void orig_Init();

        public delegate void hook_Init(orig_Init orig);

        public static event hook_Init Init;

        internal static void Invoke(orig_Init original)
        {
            HookChain.Run(Init, new Action(original), (hook, rest) => () => hook(new orig_Init(rest)));
        }
    }

    public static class SurvivorCatalog
    {
        public delegate void orig_Init();

        public delegate void hook_Init(orig_Init orig);

        public static event hook_Init Init;

        internal static void Invoke(orig_Init original)
        {
            HookChain.Run(Init, new Action(original), (hook, rest) => () => hook(new orig_Init(rest)));
        }
    }
}
