/*
 * Adds two extra Huntress skins, chosen by a config number, to the game's skin lists at startup.
 * Awake binds the setting, registers the embedded asset bundle under the "@HuntressAlt" prefix so
 * that later Resources.Load calls can find its materials and meshes, and hooks
 * SurvivorCatalog.Init. Once the original Init has run, AddSkin builds two SkinDefInfo records for
 * the chosen variation. It appends the resulting SkinDefs to the Huntress ModelSkinController and
 * writes the enlarged array back into BodyCatalog's private skins table by reflection. The static
 * setVariation entry is the only state shared between the two methods.
 */
using BepInEx;
using UnityEngine;
using R2API;
using R2API.Utils;
using BepInEx.Configuration;
using System.Reflection;
using RoR2;
using System;
using System.IO;
using UnityEngine.Rendering;

namespace hunt
{
    /// <summary>
    /// R2API loads only the submodules named here, so any new API this plugin calls has to be added
    /// to this list. NoNeedForSync lets players without the plugin join the same game.
    /// </summary>
    [R2APISubmoduleDependency(nameof(PrefabAPI), nameof(LoadoutAPI), nameof(SurvivorAPI), nameof(ResourcesAPI))]
	[BepInDependency(R2API.R2API.PluginGUID)]
    [BepInPlugin("com.quavaTo.HuntressAlt", "Huntress Alternative", "1.0.0")]
    [NetworkCompatibility(CompatibilityLevel.NoNeedForSync, VersionStrictness.DifferentModVersionsAreOk)]
    public class hunt : BaseUnityPlugin        
	{
		/// <summary>
		/// Set once in Awake and read only inside AddSkin, which runs when SurvivorCatalog.Init
		/// fires. Editing the value after that point adds no skins in the current session.
		/// </summary>
		public static ConfigEntry<int> setVariation { get; set; }
        private void Awake()
        {
			// Default 1. Only the values 1 to 4 match a branch in AddSkin; any other number adds
			// no skins, and nothing reports it.
			setVariation = Config.Bind<int>("Set Variation", "Set Huntress Skin Variation", 1, "1) New Helmet No Scarf / 2) Default No Scarf / 3) New Helmet Scarf / 4) Default Scarf");
            //LOAD BUNDLES
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("HuntressAlt.hunt_test"))
            {
                // The resource name is the assembly's default namespace plus the bundled file
                // name, so it must match how the bundle is embedded in the build.
                var assetBundle = AssetBundle.LoadFromStream(stream);
                // Registers the bundle under the "@HuntressAlt" prefix. Every asset path in
                // AddSkin starts with "@HuntressAlt:" so that Resources.Load is routed to this
                // bundle.
                ResourcesAPI.AddProvider(new AssetBundleResourcesProvider("@HuntressAlt", assetBundle));
            }
            // The hook is registered in Awake but does its work later, whenever the game calls
            // SurvivorCatalog.Init.
            On.RoR2.SurvivorCatalog.Init += (orig) =>
            {
                // orig must run first. Until the catalog is filled, GetSurvivorDef in AddSkin has
                // no Huntress entry to return.
                orig();
                // Runs once for each Init call. If Init ran twice, each run would append another
                // pair of skins.
                AddSkin();
            };
		}
		
		/// <summary>
		/// Builds a mastery skin and a snow skin for the configured variation and appends both, in
		/// that order, after the existing Huntress skins. The four branches differ only in assets:
		/// 1 and 3 use HuntressMeshThicc while 2 and 4 use HuntressMeshThiccDefault. Branches 1 and
		/// 2 give renderer 11 a material and nothing.mesh; branches 3 and 4 give it
		/// HuntressScarfMesh with no RendererInfo.
		/// </summary>
		private void AddSkin()
        {
            // This lookup depends on the survivor catalog already being filled, which the hook's
            // call order ensures.
            SurvivorDef survivorDef = SurvivorCatalog.GetSurvivorDef(SurvivorIndex.Huntress);
            GameObject bodyPrefab = survivorDef.bodyPrefab;
            // Passing true includes inactive children. The indexes 10 and 11 used below point into
            // this list, which Unity returns in hierarchy order, so any change to the prefab's
            // children shifts which renderer each skin edits. A prefab with fewer than 12
            // renderers makes these index reads throw.
            var renderers = bodyPrefab.GetComponentsInChildren<Renderer>(true);
            // Without includeInactive, only a controller on an active object is found. If none is
            // found this returns null, and the next line throws.
            var skinController = bodyPrefab.GetComponentInChildren<ModelSkinController>();
            // Used as RootObject for both skins, so the SkinDefs act on the model object that
            // holds the skin controller.
            var root = skinController.gameObject;
            // The four branches are separate ifs, but setVariation holds one value, so at most one
            // of them runs.
            if (setVariation.Value == 1) //NoScarf New Helmet
            {
				//Mastery Skin
				LoadoutAPI.SkinDefInfo new_helmet_noscarf = new LoadoutAPI.SkinDefInfo
				{ 
					BaseSkins = new SkinDef[]
					{ skinController.skins[0] },
					Icon = LoadoutAPI.CreateSkinIcon(Color.red, Color.gray, Color.cyan, Color.black),
					Name = "HUNT_SKIN",
					NameToken = "Bounty Hunter",
					RootObject = root,
					UnlockableName = "",
					GameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>(),

					RendererInfos = new CharacterModel.RendererInfo[]
					{
						new CharacterModel.RendererInfo{
							// huntress.mat is used for the red-icon mastery skin in every branch;
							// the snow skin uses huntressAlt.mat instead.
							defaultMaterial = Resources.Load<Material>("@HuntressAlt:Assets/hunt/huntress.mat"),
							defaultShadowCastingMode = ShadowCastingMode.On,
							ignoreOverlays = false,
							renderer = renderers[10]
							},
						new CharacterModel.RendererInfo{
							defaultMaterial = Resources.Load<Material>("@HuntressAlt:Assets/hunt/huntress.mat"),
							defaultShadowCastingMode = ShadowCastingMode.On,
							ignoreOverlays = false,
							renderer = renderers[11]
							}
					},

					MeshReplacements = new SkinDef.MeshReplacement[]
					{
						new SkinDef.MeshReplacement{
							// renderers[10] appears in both RendererInfos and MeshReplacements, so
							// it gets both the new mesh and the new material.
							mesh = Resources.Load<Mesh>("@HuntressAlt:Assets/hunt/HuntressMeshThicc.mesh"),
							renderer = renderers[10]},
						new SkinDef.MeshReplacement{
							mesh = Resources.Load<Mesh>("@HuntressAlt:Assets/hunt/nothing.mesh"),
							renderer = renderers[11]}
					},

					ProjectileGhostReplacements = new SkinDef.ProjectileGhostReplacement[]
					{
					},
					MinionSkinReplacements = new SkinDef.MinionSkinReplacement[]
					{
					}
				};
				//Arctic Snow Skin
				LoadoutAPI.SkinDefInfo snow_noscarf = new LoadoutAPI.SkinDefInfo
				{
					BaseSkins = new SkinDef[]
					{ skinController.skins[0] },
					Icon = LoadoutAPI.CreateSkinIcon(Color.white, Color.gray, Color.cyan, Color.black),
					Name = "HUNTSNOW_SKIN",
					NameToken = "Arctic Prowler",
					RootObject = root,
					UnlockableName = "",
					GameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>(),

					RendererInfos = new CharacterModel.RendererInfo[]
					{
						new CharacterModel.RendererInfo{
							defaultMaterial = Resources.Load<Material>("@HuntressAlt:Assets/hunt/huntressAlt.mat"),
							defaultShadowCastingMode = ShadowCastingMode.On,
							ignoreOverlays = false,
							renderer = renderers[10]
							},
						new CharacterModel.RendererInfo{
							defaultMaterial = Resources.Load<Material>("@HuntressAlt:Assets/hunt/huntressAlt.mat"),
							defaultShadowCastingMode = ShadowCastingMode.On,
							ignoreOverlays = false,
							renderer = renderers[11]
							}
					},

					MeshReplacements = new SkinDef.MeshReplacement[]
					{
						new SkinDef.MeshReplacement{
							mesh = Resources.Load<Mesh>("@HuntressAlt:Assets/hunt/HuntressMeshThicc.mesh"),
							renderer = renderers[10]},
						new SkinDef.MeshReplacement{
							mesh = Resources.Load<Mesh>("@HuntressAlt:Assets/hunt/nothing.mesh"),
							renderer = renderers[11]}
					},

					ProjectileGhostReplacements = new SkinDef.ProjectileGhostReplacement[]
					{
					},
					MinionSkinReplacements = new SkinDef.MinionSkinReplacement[]
					{
					}
				};
                //DO ALL THIS AFTER YOUVE CREATED ALL SKINS
                //ADD NEWLY CREATED SKIN TO THE END OF SKINS ARRAY
                Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
                // Array.Resize allocates a new, longer array and reassigns the field through ref.
                // Example: with 2 existing skins, this resize gives length 3 and the mastery skin
                // goes to index 2; the next resize gives length 4 and the snow skin goes to index
                // 3. BaseSkins read skins[0] before any resize, so it still points to the original
                // first skin.
                skinController.skins[skinController.skins.Length - 1] = LoadoutAPI.CreateNewSkinDef(new_helmet_noscarf);
				// The resize happens once per skin so that each new SkinDef lands in the last
				// slot. The order of these pairs decides the order in which the skins appear.
				Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
				skinController.skins[skinController.skins.Length - 1] = LoadoutAPI.CreateNewSkinDef(snow_noscarf);
                //UPDATE THE BODYCATALOG SKINS
                var skinset = typeof(BodyCatalog).GetFieldValue<SkinDef[][]>("skins");
                // Because Resize created a new array, any array BodyCatalog stored earlier for
                // this body still has the old length. Writing the controller's array into this
                // body's slot brings the catalog in line with it.
                skinset[BodyCatalog.FindBodyIndex(bodyPrefab)] = skinController.skins;
                // The reflection helpers read and write BodyCatalog's static "skins" field by
                // name, so renaming that field in the game would break this at run time rather
                // than at compile time.
                typeof(BodyCatalog).SetFieldValue("skins", skinset);
            }

			// Same structure as variation 1. The only change is HuntressMeshThiccDefault on
			// renderer 10 for both skins.
			if (setVariation.Value == 2) //NoScarf Default Helmet
            {
				//Mastery Skin
				LoadoutAPI.SkinDefInfo default_helmet_noscarf = new LoadoutAPI.SkinDefInfo
				{
					BaseSkins = new SkinDef[]
					{ skinController.skins[0] },
					Icon = LoadoutAPI.CreateSkinIcon(Color.red, Color.gray, Color.cyan, Color.black),
					Name = "HUNT_SKIN",
					NameToken = "Bounty Hunter",
					RootObject = root,
					UnlockableName = "",
					GameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>(),

					RendererInfos = new CharacterModel.RendererInfo[]
					{
						new CharacterModel.RendererInfo{
							defaultMaterial = Resources.Load<Material>("@HuntressAlt:Assets/hunt/huntress.mat"),
							defaultShadowCastingMode = ShadowCastingMode.On,
							ignoreOverlays = false,
							renderer = renderers[10]
							},
						new CharacterModel.RendererInfo{
							defaultMaterial = Resources.Load<Material>("@HuntressAlt:Assets/hunt/huntress.mat"),
							defaultShadowCastingMode = ShadowCastingMode.On,
							ignoreOverlays = false,
							renderer = renderers[11]
							}
					},

					MeshReplacements = new SkinDef.MeshReplacement[]
					{
						new SkinDef.MeshReplacement{
							// This is the single asset that sets variation 2 apart from variation
							// 1. Renderer 11 still gets nothing.mesh and the shared material.
							mesh = Resources.Load<Mesh>("@HuntressAlt:Assets/hunt/HuntressMeshThiccDefault.mesh"),
							renderer = renderers[10]},
						new SkinDef.MeshReplacement{
							mesh = Resources.Load<Mesh>("@HuntressAlt:Assets/hunt/nothing.mesh"),
							renderer = renderers[11]}
					},

					ProjectileGhostReplacements = new SkinDef.ProjectileGhostReplacement[]
					{
					},
					MinionSkinReplacements = new SkinDef.MinionSkinReplacement[]
					{
					}
				};
				//Arctic Snow Skin
				LoadoutAPI.SkinDefInfo default_snow_noscarf = new LoadoutAPI.SkinDefInfo
				{
					BaseSkins = new SkinDef[]
					{ skinController.skins[0] },
					Icon = LoadoutAPI.CreateSkinIcon(Color.white, Color.gray, Color.cyan, Color.black),
					Name = "HUNTSNOW_SKIN",
					NameToken = "Arctic Prowler",
					RootObject = root,
					UnlockableName = "",
					GameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>(),

					RendererInfos = new CharacterModel.RendererInfo[]
					{
						new CharacterModel.RendererInfo{
							defaultMaterial = Resources.Load<Material>("@HuntressAlt:Assets/hunt/huntressAlt.mat"),
							defaultShadowCastingMode = ShadowCastingMode.On,
							ignoreOverlays = false,
							renderer = renderers[10]
							},
						new CharacterModel.RendererInfo{
							defaultMaterial = Resources.Load<Material>("@HuntressAlt:Assets/hunt/huntressAlt.mat"),
							defaultShadowCastingMode = ShadowCastingMode.On,
							ignoreOverlays = false,
							renderer = renderers[11]
							}
					},

					MeshReplacements = new SkinDef.MeshReplacement[]
					{
						new SkinDef.MeshReplacement{
							mesh = Resources.Load<Mesh>("@HuntressAlt:Assets/hunt/HuntressMeshThiccDefault.mesh"),
							renderer = renderers[10]},
						new SkinDef.MeshReplacement{
							mesh = Resources.Load<Mesh>("@HuntressAlt:Assets/hunt/nothing.mesh"),
							renderer = renderers[11]}
					},

					ProjectileGhostReplacements = new SkinDef.ProjectileGhostReplacement[]
					{
					},
					MinionSkinReplacements = new SkinDef.MinionSkinReplacement[]
					{
					}
				};
                //DO ALL THIS AFTER YOUVE CREATED ALL SKINS
                //ADD NEWLY CREATED SKIN TO THE END OF SKINS ARRAY
                Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
                skinController.skins[skinController.skins.Length - 1] = LoadoutAPI.CreateNewSkinDef(default_helmet_noscarf);
				Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
				skinController.skins[skinController.skins.Length - 1] = LoadoutAPI.CreateNewSkinDef(default_snow_noscarf);
                //UPDATE THE BODYCATALOG SKINS
                var skinset = typeof(BodyCatalog).GetFieldValue<SkinDef[][]>("skins");
                skinset[BodyCatalog.FindBodyIndex(bodyPrefab)] = skinController.skins;
                typeof(BodyCatalog).SetFieldValue("skins", skinset);
            }

			// Like variation 1, but each skin has one RendererInfo instead of two, and renderer 11
			// gets HuntressScarfMesh in place of nothing.mesh.
			if (setVariation.Value == 3) //Scarf New Helmet
            {
				//Mastery Skin
				LoadoutAPI.SkinDefInfo new_helmet_scarf = new LoadoutAPI.SkinDefInfo
				{ 
					BaseSkins = new SkinDef[]
					{ skinController.skins[0] },
					Icon = LoadoutAPI.CreateSkinIcon(Color.red, Color.gray, Color.cyan, Color.black),
					Name = "HUNT_SKIN",
					NameToken = "Bounty Hunter",
					RootObject = root,
					UnlockableName = "",
					GameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>(),

					RendererInfos = new CharacterModel.RendererInfo[]
					{
						new CharacterModel.RendererInfo{
							// Only renderer 10 gets a material entry here. Renderer 11 appears
							// only in MeshReplacements below, so this skin sets no material for
							// it.
							defaultMaterial = Resources.Load<Material>("@HuntressAlt:Assets/hunt/huntress.mat"),
							defaultShadowCastingMode = ShadowCastingMode.On,
							ignoreOverlays = false,
							renderer = renderers[10]
							}
					},

					MeshReplacements = new SkinDef.MeshReplacement[]
					{
						new SkinDef.MeshReplacement{
							// The body mesh matches variation 1. The second replacement is what
							// distinguishes this branch.
							mesh = Resources.Load<Mesh>("@HuntressAlt:Assets/hunt/HuntressMeshThicc.mesh"),
							renderer = renderers[10]},
						new SkinDef.MeshReplacement{
							mesh = Resources.Load<Mesh>("@HuntressAlt:Assets/hunt/HuntressScarfMesh.mesh"),
							renderer = renderers[11]}
					},

					ProjectileGhostReplacements = new SkinDef.ProjectileGhostReplacement[]
					{
					},
					MinionSkinReplacements = new SkinDef.MinionSkinReplacement[]
					{
					}
				};
				//Arctic Snow Skin
				LoadoutAPI.SkinDefInfo snow_scarf = new LoadoutAPI.SkinDefInfo
				{
					BaseSkins = new SkinDef[]
					{ skinController.skins[0] },
					Icon = LoadoutAPI.CreateSkinIcon(Color.white, Color.gray, Color.cyan, Color.black),
					Name = "HUNTSNOW_SKIN",
					NameToken = "Arctic Prowler",
					RootObject = root,
					UnlockableName = "",
					GameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>(),

					RendererInfos = new CharacterModel.RendererInfo[]
					{
						new CharacterModel.RendererInfo{
							defaultMaterial = Resources.Load<Material>("@HuntressAlt:Assets/hunt/huntressAlt.mat"),
							defaultShadowCastingMode = ShadowCastingMode.On,
							ignoreOverlays = false,
							renderer = renderers[10]
							}
					},

					MeshReplacements = new SkinDef.MeshReplacement[]
					{
						new SkinDef.MeshReplacement{
							mesh = Resources.Load<Mesh>("@HuntressAlt:Assets/hunt/HuntressMeshThicc.mesh"),
							renderer = renderers[10]},
						new SkinDef.MeshReplacement{
							mesh = Resources.Load<Mesh>("@HuntressAlt:Assets/hunt/HuntressScarfMesh.mesh"),
							renderer = renderers[11]}
					},

					ProjectileGhostReplacements = new SkinDef.ProjectileGhostReplacement[]
					{
					},
					MinionSkinReplacements = new SkinDef.MinionSkinReplacement[]
					{
					}
				};
                //DO ALL THIS AFTER YOUVE CREATED ALL SKINS
                //ADD NEWLY CREATED SKIN TO THE END OF SKINS ARRAY
                Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
                skinController.skins[skinController.skins.Length - 1] = LoadoutAPI.CreateNewSkinDef(new_helmet_scarf);
				Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
				skinController.skins[skinController.skins.Length - 1] = LoadoutAPI.CreateNewSkinDef(snow_scarf);
                //UPDATE THE BODYCATALOG SKINS
                var skinset = typeof(BodyCatalog).GetFieldValue<SkinDef[][]>("skins");
                skinset[BodyCatalog.FindBodyIndex(bodyPrefab)] = skinController.skins;
                typeof(BodyCatalog).SetFieldValue("skins", skinset);
            }

			// Combines variation 2's body mesh with variation 3's scarf mesh, again with one
			// RendererInfo for each skin.
			if (setVariation.Value == 4) //Scarf Default Helmet
            {
				//Mastery Skin
				LoadoutAPI.SkinDefInfo default_helmet_scarf = new LoadoutAPI.SkinDefInfo
				{
					BaseSkins = new SkinDef[]
					{ skinController.skins[0] },
					Icon = LoadoutAPI.CreateSkinIcon(Color.red, Color.gray, Color.cyan, Color.black),
					Name = "HUNT_SKIN",
					NameToken = "Bounty Hunter",
					RootObject = root,
					UnlockableName = "",
					GameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>(),

					RendererInfos = new CharacterModel.RendererInfo[]
					{
						new CharacterModel.RendererInfo{
							defaultMaterial = Resources.Load<Material>("@HuntressAlt:Assets/hunt/huntress.mat"),
							defaultShadowCastingMode = ShadowCastingMode.On,
							ignoreOverlays = false,
							renderer = renderers[10]
							}
					},

					MeshReplacements = new SkinDef.MeshReplacement[]
					{
						new SkinDef.MeshReplacement{
							// HuntressMeshThiccDefault on renderer 10 paired with
							// HuntressScarfMesh on renderer 11 is the combination that sets
							// variation 4 apart.
							mesh = Resources.Load<Mesh>("@HuntressAlt:Assets/hunt/HuntressMeshThiccDefault.mesh"),
							renderer = renderers[10]},
						new SkinDef.MeshReplacement{
							mesh = Resources.Load<Mesh>("@HuntressAlt:Assets/hunt/HuntressScarfMesh.mesh"),
							renderer = renderers[11]}
					},

					ProjectileGhostReplacements = new SkinDef.ProjectileGhostReplacement[]
					{
					},
					MinionSkinReplacements = new SkinDef.MinionSkinReplacement[]
					{
					}
				};
				//Arctic Snow Skin
				LoadoutAPI.SkinDefInfo default_snow_scarf = new LoadoutAPI.SkinDefInfo
				{
					BaseSkins = new SkinDef[]
					{ skinController.skins[0] },
					Icon = LoadoutAPI.CreateSkinIcon(Color.white, Color.gray, Color.cyan, Color.black),
					Name = "HUNTSNOW_SKIN",
					NameToken = "Arctic Prowler",
					RootObject = root,
					UnlockableName = "",
					GameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>(),

					RendererInfos = new CharacterModel.RendererInfo[]
					{
						new CharacterModel.RendererInfo{
							// The snow skin differs from the mastery skin above only in this
							// material, its icon colours and its name strings. Its meshes are the
							// same.
							defaultMaterial = Resources.Load<Material>("@HuntressAlt:Assets/hunt/huntressAlt.mat"),
							defaultShadowCastingMode = ShadowCastingMode.On,
							ignoreOverlays = false,
							renderer = renderers[10]
							}
					},

					MeshReplacements = new SkinDef.MeshReplacement[]
					{
						new SkinDef.MeshReplacement{
							// The same two meshes as the mastery skin in this branch, so both
							// skins in a variation always share the same geometry.
							mesh = Resources.Load<Mesh>("@HuntressAlt:Assets/hunt/HuntressMeshThiccDefault.mesh"),
							renderer = renderers[10]},
						new SkinDef.MeshReplacement{
							mesh = Resources.Load<Mesh>("@HuntressAlt:Assets/hunt/HuntressScarfMesh.mesh"),
							renderer = renderers[11]}
					},

					ProjectileGhostReplacements = new SkinDef.ProjectileGhostReplacement[]
					{
					},
					MinionSkinReplacements = new SkinDef.MinionSkinReplacement[]
					{
					}
				};
                //DO ALL THIS AFTER YOUVE CREATED ALL SKINS
                //ADD NEWLY CREATED SKIN TO THE END OF SKINS ARRAY
                Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
                // Same append order as the other branches: mastery first, then snow, each growing
                // the array by one.
                skinController.skins[skinController.skins.Length - 1] = LoadoutAPI.CreateNewSkinDef(default_helmet_scarf);
				Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
				skinController.skins[skinController.skins.Length - 1] = LoadoutAPI.CreateNewSkinDef(default_snow_scarf);
                //UPDATE THE BODYCATALOG SKINS
                var skinset = typeof(BodyCatalog).GetFieldValue<SkinDef[][]>("skins");
                // FindBodyIndex looks up the Huntress prefab captured at the start of AddSkin, so
                // this writes to the same body whose controller was just extended.
                skinset[BodyCatalog.FindBodyIndex(bodyPrefab)] = skinController.skins;
                typeof(BodyCatalog).SetFieldValue("skins", skinset);
            }
        }
	}
}
