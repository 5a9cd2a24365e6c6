/*
 * Each test runs the built example as its own dotnet process in a new temporary folder, which
 * serves as the game folder, and checks the skin list the process prints and the settings file
 * left in that folder. Start may seed that file first, and Settings builds its text from a helmet
 * value and a variation value. The tests cover three cases: a first start with no file, edited
 * values that pick meshes and materials, and values outside the listed choices.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace HuntressAlt.Tests
{
    // Each test starts the built example in a new empty game folder and reads what it prints.
    public class ExampleTests
    {
        /// <summary>
        /// These are colours in the form a Unity Color prints, with three decimals, so they match
        /// the side pixels that the example prints for a drawn icon.
        /// </summary>
        private const string Red = "RGBA(1.000, 0.000, 0.000, 1.000)";
        private const string Gray = "RGBA(0.500, 0.500, 0.500, 1.000)";
        private const string Cyan = "RGBA(0.000, 1.000, 1.000, 1.000)";
        private const string Black = "RGBA(0.000, 0.000, 0.000, 1.000)";
        private const string White = "RGBA(1.000, 1.000, 1.000, 1.000)";

        // the example's output and the settings file that it leaves, given the settings file to start with, if any
        private static (string output, string settings) Start(string settings = null)
        {
            // Each call gets its own folder, so no test sees a settings file that another test
            // left. The folder becomes the working directory, which the example treats as the game
            // folder.
            var gameFolder = Directory.CreateTempSubdirectory().FullName;
            var settingsPath = Path.Combine(gameFolder, "BepInEx", "config", "com.quavaTo.HuntressAlt.cfg");
            if (settings != null)
            {
                // The config folder is created and the file written only when settings are given;
                // otherwise the example starts with no settings file at all.
                Directory.CreateDirectory(Path.GetDirectoryName(settingsPath));
                File.WriteAllText(settingsPath, settings);
            }
            var startInfo = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "example.dll"))
            {
                WorkingDirectory = gameFolder,
                RedirectStandardOutput = true,
            };
            using (var process = Process.Start(startInfo))
            {
                // All output is read before WaitForExit, so the child never blocks on a full pipe.
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
                // This read throws if the example wrote no settings file, so every test also
                // requires that the file exists.
                var settingsLeft = File.ReadAllText(settingsPath);
                Directory.Delete(gameFolder, true);
                return (output, settingsLeft);
            }
        }

        private static string Settings(int helmet, int variation)
        {
            // Settings(2, 3), for example, gives the section header and then the lines "Set
            // Huntress Helmet Variant = 2" and "Set Huntress Skin Variation = 3", each ending in a
            // bare \n.
            return $"[Set Variation]\nSet Huntress Helmet Variant = {helmet}\nSet Huntress Skin Variation = {variation}\n";
        }

        [Fact]
        public void FirstStartWritesBothSettingsAndAddsTheNewHelmetAndNoScarfSkins()
        {
            var (output, settings) = Start();

            // With no file present, each entry is written with the value 1, under a line that
            // lists its choices.
            Assert.Contains("## 1) New Helmet / 2) Default Helmet\nSet Huntress Helmet Variant = 1\n", settings);
            Assert.Contains("## 1) New Helmet No Scarf / 2) Default No Scarf / 3) New Helmet Scarf / 4) Default Scarf\nSet Huntress Skin Variation = 1\n", settings);
            // Skins 0 and 1 print their tokens because Language.GetString returns the token when
            // no text is found. Skins 2 to 5 build on the default or mastery skins. Skins 4 and 5
            // have drawn icons that differ only in the colour of the top side.
            Assert.Equal(
                "skin 0: skinHuntressDefault \"HUNTRESS_DEFAULT_SKIN_NAME\"\n  base skins: \n  icon: \n"
                + "skin 1: skinHuntressAlt \"HUNTRESS_MASTERY_SKIN_NAME\"\n  base skins: \n  icon: \n"
                + "skin 2: HuntressEyesSkinDef \"Bounty Hunter\"\n  base skins: skinHuntressDefault\n"
                + "  icon: Assets\\SkinMods\\Alt_To_Alt_Huntress\\Icons\\HuntressEyesSkinDefIcon.png\n"
                + "  mesh: renderer 10 Assets/hunt/AltHuntressEyesMesh.mesh\n  mesh: renderer 11 Assets/hunt/Cube.mesh\n  mesh: renderer 1 Assets/hunt/BowNewMesh.mesh\n"
                + "skin 3: HuntressEyesSkinDefMonsoon \"Ice Strider\"\n  base skins: skinHuntressDefault, skinHuntressAlt\n"
                + "  icon: Assets\\SkinMods\\Alt_To_Alt_Huntress\\Icons\\HuntressEyesSkinDefMonsoonIcon.png\n"
                + "  mesh: renderer 10 Assets/hunt/AltHuntressEyesMesh.mesh\n  mesh: renderer 11 Assets/hunt/Cube.mesh\n  mesh: renderer 1 Assets/hunt/BowNewMesh.mesh\n"
                + "skin 4: HUNT_SKIN \"Bounty Hunter\"\n  base skins: skinHuntressDefault\n"
                + $"  icon: drawn {Red} {Gray} {Cyan} {Black}\n"
                + "  mesh: renderer 10 Assets/hunt/HuntressMeshThicc.mesh\n  mesh: renderer 11 Assets/hunt/nothing.mesh\n"
                + "  material: renderer 10 Assets/hunt/huntress.mat\n  material: renderer 11 Assets/hunt/huntress.mat\n"
                + "skin 5: HUNTSNOW_SKIN \"Arctic Prowler\"\n  base skins: skinHuntressDefault\n"
                + $"  icon: drawn {White} {Gray} {Cyan} {Black}\n"
                + "  mesh: renderer 10 Assets/hunt/HuntressMeshThicc.mesh\n  mesh: renderer 11 Assets/hunt/nothing.mesh\n"
                + "  material: renderer 10 Assets/hunt/huntressAlt.mat\n  material: renderer 11 Assets/hunt/huntressAlt.mat\n",
                output);
        }

        [Theory]
        [InlineData(2, "HuntressMeshThiccDefault.mesh", "nothing.mesh", true)]
        [InlineData(3, "HuntressMeshThicc.mesh", "HuntressScarfMesh.mesh", false)]
        [InlineData(4, "HuntressMeshThiccDefault.mesh", "HuntressScarfMesh.mesh", false)]
        public void EditedSettingsPickTheDefaultHelmetAndTheSkinVariation(int variation, string bodyMesh, string renderer11Mesh, bool renderer11Material)
        {
            var (output, settings) = Start(Settings(2, variation));

            // The file must come back unchanged, so values that are already there are not
            // rewritten.
            Assert.Equal(Settings(2, variation), settings);
            // Helmet 2 renames skins 2 and 3 and puts AltHuntressMesh on renderer 10 in place of
            // the eyes mesh.
            Assert.Contains("skin 2: HuntressSkinDef \"Bounty Hunter\"", output);
            Assert.Contains("skin 3: HuntressSkinDefMonsoon \"Ice Strider\"", output);
            Assert.DoesNotContain("AltHuntressEyesMesh", output);
            Assert.Contains("  mesh: renderer 10 Assets/hunt/AltHuntressMesh.mesh\n", output);
            foreach (var material in new[] { "huntress.mat", "huntressAlt.mat" })
            {
                // The check runs once for each material's variant skin. With variation 3, the body
                // uses HuntressMeshThicc, renderer 11 uses HuntressScarfMesh, and renderer 11 gets
                // no material line.
                Assert.Contains(
                    $"  mesh: renderer 10 Assets/hunt/{bodyMesh}\n  mesh: renderer 11 Assets/hunt/{renderer11Mesh}\n"
                    + $"  material: renderer 10 Assets/hunt/{material}\n"
                    + (renderer11Material ? $"  material: renderer 11 Assets/hunt/{material}\n" : ""),
                    output);
            }
            // This checks the whole output, so no other skin may add a material to renderer 11
            // when the row expects none.
            Assert.Equal(renderer11Material, output.Contains("material: renderer 11"));
        }

        [Fact]
        public void ValuesThatNoVariantHasLeaveOnlyTheBaseSkins()
        {
            // Helmet 3 and variation 5 lie outside the listed choices of 1–2 and 1–4.
            var (output, _) = Start(Settings(3, 5));

            Assert.Contains("skin 1: skinHuntressAlt", output);
            // Only the two catalog skins remain: none of the skins numbered 2 to 5 are printed.
            Assert.DoesNotContain("skin 2", output);
        }
    }
}
