using System.IO;
using System.IO.Compression;
using System.Linq;
using Xunit;

// the avatar built from the feature zips that the native app leaves in Documents
public class AvatarTests
{
    private const string FEATURES = "setAvatarFeatures-0&HAIR_1&haircuts/hair-1&CLOTHES_1&clothes/clothes-3&EYEBROW_1&eyebrows/eyebrow"
        + "-4&EYES_1&eyes/eye-5&NOSE_1&noses/nose-6&EAR_1&ears/ear-7&MOUTH_BASE_1&mouths/mouth_base";

    /// <summary>
    /// every byte value from 0 to 255, so any change made to the icon on the way would show
    /// </summary>
    private static readonly byte[] ICON = Enumerable.Range(0, 256).Select(i => (byte)i).ToArray();

    // each zip holds a blox.txt whose voxel at the origin marks the feature's place and is left out, and a binary icon
    private static void Zip(App app, string pName, string pVoxels, string pEntry = null)
    {
        Directory.CreateDirectory(app.Sandbox + "/Documents");
        using (ZipArchive zip = ZipFile.Open(app.Sandbox + "/Documents/" + pName + ".zip", ZipArchiveMode.Create))
        {
            using (StreamWriter writer = new StreamWriter(zip.CreateEntry("blox.txt").Open()))
            {
                writer.Write("[[0,0,0,000000,0]," + pVoxels + "]");
            }
            using (Stream icon = zip.CreateEntry("icon.png").Open())
            {
                icon.Write(ICON, 0, ICON.Length);
            }
            // an entry whose path climbs out of the folder, to check that it is not written
            if (pEntry != null)
            {
                using (StreamWriter writer = new StreamWriter(zip.CreateEntry(pEntry).Open()))
                {
                    writer.Write("outside");
                }
            }
        }
    }

    private static App Avatar()
    {
        App app = new App("LoadLevel-AvatarEditor");
        // gender 0, size 1 and chin 2 pick this body; gender 1, size 0 and chin 0 pick
        // woman_small_chin_light
        Zip(app, "man_big_chin_bold", "[0,0,5,FFCC99,0],[1,1,0,FFCC99,0]");
        Zip(app, "woman_small_chin_light", "[0,0,6,FFCC99,0]");
        Zip(app, "hair", "[0,5,0,E69E55,0]");
        Zip(app, "hair2", "[0,6,0,E69E55,0]");
        Zip(app, "clothes", "[0,-5,0,E5662F,0]", "../escape.txt");
        Zip(app, "eyebrow", "[0,3,0,BA1921,0]");
        Zip(app, "eye", "[0,2,0,002C3C,0]");
        Zip(app, "glasses", "[5,2,0,002C3C,0]");
        Zip(app, "nose", "[0,1,0,548691,0]");
        Zip(app, "nose2", "[4,1,0,548691,0]");
        Zip(app, "ear", "[7,0,0,A29EAF,0]");
        Zip(app, "mouth_base", "[0,-1,0,BA1921,0]");
        Zip(app, "mouth_smile", "[3,-1,0,BA1921,0]");
        return app;
    }

    [Fact]
    public void InitAvatarBuildsTheBodyAndFeaturesWithTheirColoursAndShifts()
    {
        using (App app = Avatar())
        {
            app.Lines("setAvatarGender-0", "setAvatarSize-1", "setAvatarChin-2", FEATURES);
            Assert.Equal("BloxUpdated", app.Sent.Last());
            // the first colour of slot 2 lands on the body voxel (0,0,5); of slot 4's six, only
            // the fourth shows, on the eye voxel
            app.Lines("setAvatarFeatureColors-2-AABBCC-000000-000000-000000-000000-000000", "setAvatarFeatureColors-4-111111-222222-333333-444444-555555-666666", "initAvatar");
            Assert.Equal("BloxLoaded", app.Sent.Last());
            // the icon must come through byte for byte
            Assert.Equal(ICON, File.ReadAllBytes(app.Sandbox + "/tmp/brilafen/avatar/icon.png"));
            // eyebrow, eye, nose and mouth land one along x, and the nose at (1,1,0) covers the
            // body voxel there; no zip's origin voxel appears
            Assert.Equal(new[] { "0,-5,0,E5662F,0", "0,0,5,AABBCC,0", "0,5,0,E69E55,0", "1,-1,0,BA1921,0", "1,1,0,548691,0",
                "1,2,0,444444,0", "1,3,0,BA1921,0", "7,0,0,A29EAF,0" }, app.Voxels());
        }
    }

    [Fact]
    public void AFeatureSwapsInPlaceAndGivesBackWhatItCovered()
    {
        using (App app = Avatar())
        {
            app.Lines("setAvatarGender-0", "setAvatarSize-1", "setAvatarChin-2", FEATURES, "initAvatar");
            app.Lines("setAvatarFeature-5-NOSE_2-noses/nose2", "setAvatarFeature-4-EYES_GLASS_1-eyes/glasses", "setAvatarFeature-7-MOUTH_SMILE_1-mouths/mouth_smile");
            app.Lines("setAvatarFeature-0-HAIR_2-haircuts/hair2");
            Assert.Equal(new[] { "0,-5,0,E5662F,0", "0,0,5,FFCC99,0", "0,5,0,E69E55,0", "1,1,0,FFCC99,0", "1,3,0,BA1921,0",
                "3,-1,0,BA1921,0", "5,1,0,548691,0", "5,2,0,002C3C,0", "7,0,0,A29EAF,0" }, app.Voxels());
            app.Lines("setAvatarFeatureColors-4-000000-000000-000000-444444-000000-000000");
            Assert.Contains("5,2,0,444444,0", app.Voxels());

            app.Lines("setAvatarGender-1", "setAvatarSize-0", "setAvatarChin-0", "initAvatar");
            Assert.Equal(new[] { "0,-5,0,E5662F,0", "0,0,6,FFCC99,0", "0,3,0,BA1921,0", "0,6,0,E69E55,0", "3,-1,0,BA1921,0",
                "4,1,0,548691,0", "5,2,0,444444,0", "7,0,0,A29EAF,0" }, app.Voxels());
        }
    }

    [Fact]
    public void AZipEntryThatWouldLeaveTheAvatarFolderIsSkipped()
    {
        using (App app = Avatar())
        {
            app.Lines("setAvatarGender-0", "setAvatarSize-1", "setAvatarChin-2", FEATURES, "initAvatar");
            Assert.False(File.Exists(app.Sandbox + "/tmp/brilafen/escape.txt"));
            // the clothes zip still loads although one of its entries was skipped
            Assert.Contains("0,-5,0,E5662F,0", app.Voxels());
        }
    }
}
