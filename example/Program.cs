// The host's part, as BepInEx and the game do it: loads the plugins of HuntressAlt.dll, sets up the catalogs,
// then prints the Huntress's skins as the loadout reads them. The game folder is the current folder.
using System;
using System.Linq;
using System.Reflection;
using BepInEx;
using RoR2;
using UnityEngine;

namespace Example
{
    internal static class Program
    {
        private static void Main()
        {
            var manager = new GameObject("BepInEx_Manager");
            foreach (var pluginType in typeof(HuntressAlt.HuntressAlt).Assembly.GetTypes())
            {
                if (pluginType.IsSubclassOf(typeof(BaseUnityPlugin)) && pluginType.GetCustomAttribute<BepInPlugin>() != null)
                {
                    manager.AddComponent(pluginType);
                }
            }

            BodyCatalog.Init();
            SurvivorCatalog.Init();

            var bodyPrefab = BodyCatalog.FindBodyPrefab("HuntressBody");
            var renderers = bodyPrefab.GetComponentsInChildren<Renderer>(true);
            var skins = BodyCatalog.GetBodySkins(BodyCatalog.FindBodyIndex(bodyPrefab));
            for (int i = 0; i < skins.Length; i++)
            {
                var skin = skins[i];
                Console.WriteLine($"skin {i}: {skin.name} \"{Language.GetString(skin.nameToken)}\"");
                Console.WriteLine("  base skins: " + string.Join(", ", (skin.baseSkins ?? new SkinDef[0]).Select(baseSkin => baseSkin.name)));
                Console.WriteLine("  icon: " + DescribeIcon(skin.icon));
                foreach (var meshReplacement in skin.meshReplacements ?? new SkinDef.MeshReplacement[0])
                {
                    Console.WriteLine($"  mesh: renderer {Array.IndexOf(renderers, meshReplacement.renderer)} {meshReplacement.mesh?.name}");
                }
                foreach (var rendererInfo in skin.rendererInfos ?? new CharacterModel.RendererInfo[0])
                {
                    Console.WriteLine($"  material: renderer {Array.IndexOf(renderers, rendererInfo.renderer)} {rendererInfo.defaultMaterial?.name}");
                }
            }
        }

        // an asset's path, or the colours of a drawn icon's top, right, bottom and left sides
        private static string DescribeIcon(Sprite icon)
        {
            if (icon == null || icon.texture == null)
            {
                return icon?.name;
            }
            var texture = icon.texture;
            var sides = new[]
            {
                texture.GetPixel(texture.width / 2, texture.height - 1),
                texture.GetPixel(texture.width - 1, texture.height / 2),
                texture.GetPixel(texture.width / 2, 0),
                texture.GetPixel(0, texture.height / 2),
            };
            return "drawn " + string.Join(" ", sides);
        }
    }
}
