/*
 * Adds two extra Huntress skins to the game's body catalog, choosing one of two pairs by a config
 * value. Awake binds that config entry, loads an asset bundle embedded in the assembly into a
 * static field, hooks BodyCatalog.Init and registers the display-name tokens. When the hooked Init
 * runs, the original catalog setup finishes first. Then one pair of builder methods makes SkinDefs
 * from bundle meshes and icons, appends each to the Huntress ModelSkinController's skins array,
 * and writes that array back into BodyCatalog's per-body skins table. The bundle has to be loaded
 * before the hook fires, because every builder reads from it.
 */
using BepInEx;
using BepInEx.Configuration;
using RoR2;
using RoR2.Skills;
using System.Reflection;
using UnityEngine;
using R2API;
using R2API.Utils;
using System;

namespace HuntressAlt
{
    /// <summary>
    /// R2API is a hard dependency, so BepInEx will not load this plugin without it. The two
    /// submodules listed below are the ones the code calls: LoadoutAPI for CreateNewSkinDef and
    /// LanguageAPI for Add. The network attribute declares that nothing needs syncing, but every
    /// player must run the same mod version.
    /// </summary>
    [BepInDependency(R2API.R2API.PluginGUID, BepInDependency.DependencyFlags.HardDependency)]
    [NetworkCompatibility(CompatibilityLevel.NoNeedForSync, VersionStrictness.EveryoneNeedSameModVersion)]
    [R2APISubmoduleDependency(new string[]
    {
        "LoadoutAPI",
        "LanguageAPI"
    })]
    [BepInPlugin("com.quavaTo.HuntressAlt", "HuntressAlt", "1.0.0")]

    public class HuntressAlt : BaseUnityPlugin
    {
        // Filled once in Awake and read by every skin builder and by
        // LoadMaterialWithReplacedShader. Nothing in this class unloads it, so it stays loaded
        // while the plugin lives.
        private static AssetBundle assetBundle;

        // Read in BodyCatalogInit: 1 adds the Eyes skin pair, 2 adds the other pair, and any other
        // value adds neither. It is static so the static hook method can reach it.
        public static ConfigEntry<int> setVariation { get; set; }

        private void Awake()
        {
            // Bound under section "Set Variation" with a default of 1. BepInEx stores the value in
            // the plugin's config file, so users change the variant there.
            setVariation = Config.Bind<int>("Set Variation", "Set Huntress Helmet Variant", 1, "1) New Helmet / 2) Default Helmet");

            // The name must exactly match an embedded resource in this assembly.
            // GetManifestResourceStream returns null when no resource has that name.
            using (var assetStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("HuntressAlt.alriviaalt_to_alt_huntress"))
            {
                assetBundle = AssetBundle.LoadFromStream(assetStream);
            }

            // The hook is used instead of building skins now, because the builders need body
            // prefabs and the catalog's skins table, and those exist only after Init.
            On.RoR2.BodyCatalog.Init += BodyCatalogInit;

            ReplaceShaders();
            AddLanguageTokens();
        }

        private static void ReplaceShaders()
        {
        }

        // Loads a material from the shared bundle and assigns it whatever loaded shader
        // Shader.Find returns for the given name. It returns the material instance held by the
        // bundle.
        private static Material LoadMaterialWithReplacedShader(string materialPath, string shaderName)
        {
            var material = assetBundle.LoadAsset<Material>(materialPath);
            material.shader = Shader.Find(shaderName);
            return material;
        }

        // Each token is added twice, once with no language and once for "en". The Eyes tokens
        // carry the same display names as the plain tokens, so both variants show the same names
        // in the game.
        private static void AddLanguageTokens()
        {
            LanguageAPI.Add("ALRIVIA_SKIN_HUNTRESSSKINDEF_NAME", "Bounty Hunter");
            LanguageAPI.Add("ALRIVIA_SKIN_HUNTRESSSKINDEF_NAME", "Bounty Hunter", "en");
            LanguageAPI.Add("ALRIVIA_SKIN_HUNTRESSSKINDEFMONSOON_NAME", "Ice Strider");
            LanguageAPI.Add("ALRIVIA_SKIN_HUNTRESSSKINDEFMONSOON_NAME", "Ice Strider", "en");

            LanguageAPI.Add("ALRIVIA_SKIN_HUNTRESSEYESSKINDEF_NAME", "Bounty Hunter");
            LanguageAPI.Add("ALRIVIA_SKIN_HUNTRESSEYESSKINDEF_NAME", "Bounty Hunter", "en");            
            LanguageAPI.Add("ALRIVIA_SKIN_HUNTRESSEYESSKINDEFMONSOON_NAME", "Ice Strider");
            LanguageAPI.Add("ALRIVIA_SKIN_HUNTRESSEYESSKINDEFMONSOON_NAME", "Ice Strider", "en");
            

        }

        // Replaces BodyCatalog.Init. orig() must run first so that FindBodyPrefab, FindBodyIndex
        // and the skins field are populated before anything is appended. The two checks test
        // different values, so at most one pair is added per call.
        private static void BodyCatalogInit(On.RoR2.BodyCatalog.orig_Init orig)
        {
            orig();

            if (setVariation.Value == 2)
            {
                // The base skin is added before its Monsoon skin, so each one takes the next free
                // slot. The Monsoon builders still read their base skins from slots 0 and 1,
                // whatever was appended after them.
                AddHuntressBodyHuntressSkinDefSkin();
                AddHuntressBodyHuntressSkinDefMonsoonSkin();
            }
            if (setVariation.Value == 1)
            {
                AddHuntressBodyHuntressEyesSkinDefSkin();
                AddHuntressBodyHuntressEyesSkinDefMonsoonSkin();
            }
        }

        // Builds a SkinDef based on the body's first skin that swaps the meshes on three of the
        // prefab's renderers, then appends it to the skin controller and the catalog. Any
        // exception, such as a missing prefab or too few renderers, is caught and logged, so one
        // failed skin does not stop the others.
        private static void AddHuntressBodyHuntressSkinDefSkin()
        {
            var bodyName = "HuntressBody";
            var skinName = "HuntressSkinDef";
            try
            {
                var bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);
                // The true argument includes inactive children. The indices 10, 11 and 1 used
                // below count through this whole list, so a prefab with fewer than 12 renderers
                // throws IndexOutOfRangeException, which the catch below handles.
                var renderers = bodyPrefab.GetComponentsInChildren<Renderer>(true);

                // The first ModelSkinController under the prefab holds the skins array that is
                // extended here. Its GameObject becomes the new skin's root object.
                var model = bodyPrefab.GetComponentInChildren<ModelSkinController>();
                var root = model.gameObject;
                // The empty activation, renderer-info, minion and projectile-ghost arrays mean
                // this skin adds nothing of its own beyond its base skins except the three mesh
                // replacements.
                var skinDefInfo = new LoadoutAPI.SkinDefInfo
                {
                    Icon = assetBundle.LoadAsset<Sprite>(@"Assets\SkinMods\Alt_To_Alt_Huntress\Icons\HuntressSkinDefIcon.png"),
                    Name = skinName,
                    NameToken = "ALRIVIA_SKIN_HUNTRESSSKINDEF_NAME",
                    RootObject = root,
                    BaseSkins = new[]
                    {
                        model.skins[0],
                    },
                    UnlockableName = "",
                    GameObjectActivations = new SkinDef.GameObjectActivation[] { },
                    RendererInfos = new CharacterModel.RendererInfo[] { },
                    MeshReplacements = new[]
                    {
                        new SkinDef.MeshReplacement
                        { mesh = assetBundle.LoadAsset<Mesh>(@"Assets/hunt/AltHuntressMesh.mesh"), renderer = renderers[10] },
                        new SkinDef.MeshReplacement
                        { mesh = assetBundle.LoadAsset<Mesh>(@"Assets/hunt/Cube.mesh"), renderer = renderers[11] },
                        new SkinDef.MeshReplacement
                        { mesh = assetBundle.LoadAsset<Mesh>(@"Assets/hunt/BowNewMesh.mesh"), renderer = renderers[1] },
                    },
                    MinionSkinReplacements = new SkinDef.MinionSkinReplacement[] { },
                    ProjectileGhostReplacements = new SkinDef.ProjectileGhostReplacement[] { },
                };
                // Array.Resize allocates a new array and copies the old entries into it, so
                // model.skins then refers to a different object. For example, a length of 4
                // becomes 5 and the new skin goes at index 4.
                Array.Resize(ref model.skins, model.skins.Length + 1);
                model.skins[model.skins.Length - 1] = LoadoutAPI.CreateNewSkinDef(skinDefInfo);

                // R2API's reflection helper reads BodyCatalog's static "skins" field, which holds
                // one SkinDef array per body index. Because Resize replaced model.skins, the
                // catalog entry would keep pointing at the old, shorter array unless it is
                // reassigned here.
                var skinset = typeof(BodyCatalog).GetFieldValue<SkinDef[][]>("skins");
                skinset[BodyCatalog.FindBodyIndex(bodyPrefab)] = model.skins;
            }
            catch (Exception e)
            {
                // The warning names the skin and body. The exception follows as a separate error
                // entry so its stack trace is logged.
                Debug.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");
                Debug.LogError(e);
            }
        }

        // Same as the plain builder except for the icon, name token and base skins. It layers on
        // both the first and second existing skins, so the body must already hold at least two
        // skins, or index 1 throws and this skin is skipped.
        private static void AddHuntressBodyHuntressSkinDefMonsoonSkin()
        {
            var bodyName = "HuntressBody";
            var skinName = "HuntressSkinDefMonsoon";

            try
            {
                var bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);
                var renderers = bodyPrefab.GetComponentsInChildren<Renderer>(true);

                var model = bodyPrefab.GetComponentInChildren<ModelSkinController>();
                var root = model.gameObject;
                var skinDefInfo = new LoadoutAPI.SkinDefInfo
                {
                    Icon = assetBundle.LoadAsset<Sprite>(@"Assets\SkinMods\Alt_To_Alt_Huntress\Icons\HuntressSkinDefMonsoonIcon.png"),
                    Name = skinName,
                    NameToken = "ALRIVIA_SKIN_HUNTRESSSKINDEFMONSOON_NAME",
                    RootObject = root,
                    BaseSkins = new[]
                    {
                        model.skins[0],
                        model.skins[1],
                    },
                    UnlockableName = "",
                    GameObjectActivations = new SkinDef.GameObjectActivation[] { },
                    RendererInfos = new CharacterModel.RendererInfo[] { },
                    MeshReplacements = new[]
                    {
                        new SkinDef.MeshReplacement
                        { mesh = assetBundle.LoadAsset<Mesh>(@"Assets/hunt/AltHuntressMesh.mesh"), renderer = renderers[10] }, 
                        new SkinDef.MeshReplacement
                        { mesh = assetBundle.LoadAsset<Mesh>(@"Assets/hunt/Cube.mesh"), renderer = renderers[11] }, 
                        new SkinDef.MeshReplacement
                        { mesh = assetBundle.LoadAsset<Mesh>(@"Assets/hunt/BowNewMesh.mesh"), renderer = renderers[1] }, 
                    },
                    MinionSkinReplacements = new SkinDef.MinionSkinReplacement[] { },
                    ProjectileGhostReplacements = new SkinDef.ProjectileGhostReplacement[] { },
                };
                // This Resize again creates a new array, which may already include the skin the
                // plain builder appended.
                Array.Resize(ref model.skins, model.skins.Length + 1);
                model.skins[model.skins.Length - 1] = LoadoutAPI.CreateNewSkinDef(skinDefInfo);

                // Reassigned for the same reason as in the plain builder: the array referenced by
                // the catalog has just been replaced.
                var skinset = typeof(BodyCatalog).GetFieldValue<SkinDef[][]>("skins");
                skinset[BodyCatalog.FindBodyIndex(bodyPrefab)] = model.skins;
            }
            catch (Exception e)
            {
                Debug.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");
                Debug.LogError(e);
            }
        }

        //Eye
        private static void AddHuntressBodyHuntressEyesSkinDefSkin()
        {
            // Eyes variant: it differs from the plain builder only in its name, icon and token,
            // and in putting AltHuntressEyesMesh on renderer 10. The Cube and bow meshes on
            // renderers 11 and 1 stay the same.
            var bodyName = "HuntressBody";
            var skinName = "HuntressEyesSkinDef";
            try
            {
                var bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);
                var renderers = bodyPrefab.GetComponentsInChildren<Renderer>(true);

                var model = bodyPrefab.GetComponentInChildren<ModelSkinController>();
                var root = model.gameObject;
                var skinDefInfo = new LoadoutAPI.SkinDefInfo
                {
                    Icon = assetBundle.LoadAsset<Sprite>(@"Assets\SkinMods\Alt_To_Alt_Huntress\Icons\HuntressEyesSkinDefIcon.png"),
                    Name = skinName,
                    NameToken = "ALRIVIA_SKIN_HUNTRESSEYESSKINDEF_NAME",
                    RootObject = root,
                    BaseSkins = new[]
                    {
                        model.skins[0],
                    },
                    UnlockableName = "",
                    GameObjectActivations = new SkinDef.GameObjectActivation[] { },
                    RendererInfos = new CharacterModel.RendererInfo[] { },
                    MeshReplacements = new[]
                    {
                        new SkinDef.MeshReplacement
                        { mesh = assetBundle.LoadAsset<Mesh>(@"Assets/hunt/AltHuntressEyesMesh.mesh"), renderer = renderers[10] },
                        new SkinDef.MeshReplacement
                        { mesh = assetBundle.LoadAsset<Mesh>(@"Assets/hunt/Cube.mesh"), renderer = renderers[11] },
                        new SkinDef.MeshReplacement
                        { mesh = assetBundle.LoadAsset<Mesh>(@"Assets/hunt/BowNewMesh.mesh"), renderer = renderers[1] },
                    },
                    MinionSkinReplacements = new SkinDef.MinionSkinReplacement[] { },
                    ProjectileGhostReplacements = new SkinDef.ProjectileGhostReplacement[] { },
                };
                // Appended after any skin already added, keeping the existing skins at their
                // original indices.
                Array.Resize(ref model.skins, model.skins.Length + 1);
                model.skins[model.skins.Length - 1] = LoadoutAPI.CreateNewSkinDef(skinDefInfo);

                // Written back so the catalog sees the resized array rather than the one replaced
                // above.
                var skinset = typeof(BodyCatalog).GetFieldValue<SkinDef[][]>("skins");
                skinset[BodyCatalog.FindBodyIndex(bodyPrefab)] = model.skins;
            }
            catch (Exception e)
            {
                Debug.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");
                Debug.LogError(e);
            }
        }

        // Eyes counterpart of the Monsoon builder. It also bases on skins 0 and 1 and shares the
        // same three renderer targets and the Eyes body mesh.
        private static void AddHuntressBodyHuntressEyesSkinDefMonsoonSkin()
        {
            var bodyName = "HuntressBody";
            var skinName = "HuntressEyesSkinDefMonsoon";

            try
            {
                var bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);
                var renderers = bodyPrefab.GetComponentsInChildren<Renderer>(true);

                var model = bodyPrefab.GetComponentInChildren<ModelSkinController>();
                var root = model.gameObject;
                var skinDefInfo = new LoadoutAPI.SkinDefInfo
                {
                    Icon = assetBundle.LoadAsset<Sprite>(@"Assets\SkinMods\Alt_To_Alt_Huntress\Icons\HuntressEyesSkinDefMonsoonIcon.png"),
                    Name = skinName,
                    NameToken = "ALRIVIA_SKIN_HUNTRESSEYESSKINDEFMONSOON_NAME",
                    RootObject = root,
                    BaseSkins = new[]
                    {
                        model.skins[0],
                        model.skins[1],
                    },
                    UnlockableName = "",
                    GameObjectActivations = new SkinDef.GameObjectActivation[] { },
                    RendererInfos = new CharacterModel.RendererInfo[] { },
                    MeshReplacements = new[]
                    {
                        new SkinDef.MeshReplacement
                        { mesh = assetBundle.LoadAsset<Mesh>(@"Assets/hunt/AltHuntressEyesMesh.mesh"), renderer = renderers[10] },
                        new SkinDef.MeshReplacement
                        { mesh = assetBundle.LoadAsset<Mesh>(@"Assets/hunt/Cube.mesh"), renderer = renderers[11] },
                        new SkinDef.MeshReplacement
                        { mesh = assetBundle.LoadAsset<Mesh>(@"Assets/hunt/BowNewMesh.mesh"), renderer = renderers[1] },
                    },
                    MinionSkinReplacements = new SkinDef.MinionSkinReplacement[] { },
                    ProjectileGhostReplacements = new SkinDef.ProjectileGhostReplacement[] { },
                };
                // Same append step; the new skin lands at the final index of the enlarged array.
                Array.Resize(ref model.skins, model.skins.Length + 1);
                model.skins[model.skins.Length - 1] = LoadoutAPI.CreateNewSkinDef(skinDefInfo);

                // Catalog entry reassigned to match the new array, as in the other builders.
                var skinset = typeof(BodyCatalog).GetFieldValue<SkinDef[][]>("skins");
                skinset[BodyCatalog.FindBodyIndex(bodyPrefab)] = model.skins;
            }
            catch (Exception e)
            {
                Debug.LogWarning($"Failed to add \"{skinName}\" skin to \"{bodyName}\"");
                Debug.LogError(e);
            }
        }
    }
}
