/*
 * Checks, through message lines, how the app answers outside the Editor's tools: loading scenes,
 * loading and reading back a model, exporting OBJ and capturing PNG files in the sandbox, the
 * camera's viewport and modes, the model's transform, logging, and a few helpers. Most tests start
 * an App with a scene and MODEL, then inspect the found components, the messages in Sent, the text
 * in Log or the files written under the sandbox's tmp/brilafen folder. AssertCentred is shared by
 * the tests that check the camera is aimed at the model's bounds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using UnityEngine;
using Xunit;

// scenes, loading, reading, exporting and capturing a model, the camera and the model's transform by message
public class MessageTests
{
    /// <summary>
    /// The model sits around x 10 rather than at the origin, so a centred view only happens if the
    /// camera has been moved onto it.
    /// </summary>
    private const string MODEL = "LoadBloxData-[[10,0,0,FF0000,0],[11,0,0,FF0000,0],[10,1,0,00FF00,0]]";

    private static void AssertCentred(Bounds pBounds)
    {
        Camera camera = Camera.main;
        Vector3 screen = camera.WorldToScreenPoint(pBounds.center);
        // Centred means the bounds' centre projects to the middle of the camera's viewport in
        // screen pixels, its rect offset plus half its pixel size, to one decimal place.
        Assert.Equal(camera.rect.x * Screen.width + camera.pixelWidth / 2, screen.x, 1);
        Assert.Equal(camera.rect.y * Screen.height + camera.pixelHeight / 2, screen.y, 1);
    }

    [Fact]
    public void EachSceneIsBuiltAndTheAppObjectStays()
    {
        using (App app = new App())
        {
            ProjectEIDelegate eiDelegate = App.Find<ProjectEIDelegate>();
            // Clearing drops the messages sent at start-up, so Sent ends up with exactly one
            // LevelLoaded for each of the four loads.
            app.Sent.Clear();
            app.Lines("LoadLevel-Editor");
            Assert.NotNull(App.Find<EditorManager>());
            app.Lines("LoadLevel-Preview");
            Assert.Null(App.Find<EditorManager>());
            Assert.NotNull(App.Find<PreviewManager>());
            app.Lines("LoadLevel-AvatarEditor");
            Assert.NotNull(App.Find<BloxAvatarManager>());
            app.Lines("LoadLevel-StandBy");
            Assert.Null(App.Find<BloxManager>());
            // The delegate is the same instance after every load, so the app's object is kept
            // across scenes.
            Assert.Same(eiDelegate, App.Find<ProjectEIDelegate>());
            Assert.Equal(Enumerable.Repeat("LevelLoaded", 4), app.Sent);
        }
    }

    [Fact]
    public void ALevelLoadStopsTheCoroutinesOfTheScriptsItDestroys()
    {
        using (App app = new App("LoadLevel-Editor", "LoadLevel-Preview"))
        {
            // App points Console.Error at Log, so any exception written while the Editor's scripts
            // are torn down shows up in the log and fails this check.
            Assert.DoesNotContain("Exception", app.Log.ToString());
        }
    }

    [Fact]
    public void LoadingBuildsTheChunksAndCentresTheCamera()
    {
        using (App app = new App("LoadLevel-Editor", MODEL))
        {
            Assert.Equal("BloxLoaded", app.Sent.Last());
            Bounds bounds = App.Find<BloxManager>().getBoundBox();
            // Voxels span x 10..11 and y 0..1, each one unit wide and centred on its integer
            // point. x therefore runs from 9.5 to 11.5, giving centre 10.5 and size 2; y runs from
            // -0.5 to 1.5, giving centre 0.5; z runs from -0.5 to 0.5, giving centre 0 and size 1.
            Assert.Equal(new Vector3(10.5f, 0.5f, 0), bounds.center);
            Assert.Equal(new Vector3(2, 2, 1), bounds.size);
            AssertCentred(bounds);

            RaycastHit hit;
            Ray ray = new Ray(new Vector3(11, 0, -10), Vector3.forward);
            // Only colliders on the "chunk" layer are hit, so this proves the loaded voxels were
            // built into chunk meshes with colliders.
            Assert.True(Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("chunk")));
            // The ray meets the front face of voxel (11,0,0) half a unit before its centre, where
            // the normal points back at the ray.
            Assert.Equal(new Vector3(11, 0, -0.5f), hit.point);
            Assert.Equal(Vector3.back, hit.normal);
            ray = new Ray(new Vector3(11, 1, -10), Vector3.forward);
            Assert.False(Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("chunk")));

            // a new model takes the place of the last one
            app.Lines("LoadBloxData-[[0,5,0,FF0000,0]]");
            ray = new Ray(new Vector3(11, 0, -10), Vector3.forward);
            Assert.False(Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("chunk")));
        }
    }

    [Fact]
    public void TheModelReadsBackRelativeToItsBoundsWithHiddenVoxelsMarked()
    {
        List<string> cube = new List<string>();
        for (int i = 0; i < 27; i++)
        {
            // i % 3, i / 3 % 3 and i / 9 give x, y and z at 5..7, so i = 13 is the centre (6,6,6).
            // It gets colour 255 and the rest 16711680, which read back as 0000FF and FF0000.
            cube.Add("[" + (5 + i % 3) + "," + (5 + i / 3 % 3) + "," + (5 + i / 9) + "," + (i == 13 ? 255 : 16711680) + ",255,0]");
        }
        using (App app = new App("LoadLevel-Editor", "LoadBloxData-[" + string.Join(",", cube) + "]"))
        {
            List<string> voxels = app.Voxels();
            Assert.Equal(27, voxels.Count);
            Assert.Contains("0,0,0,FF0000,0", voxels);
            Assert.Contains("2,2,2,FF0000,0", voxels);
            // Read back relative to the bounds' minimum, the centre is (1,1,1). It is the only
            // voxel closed in on all sides, so it is the only one whose last field is 1.
            Assert.Contains("1,1,1,0000FF,1", voxels);
            Assert.Single(voxels, v => v.EndsWith(",1"));
        }
    }

    [Fact]
    public void ExportWritesAZipOfObjAndMtlInsideItsFolderOnly()
    {
        // The second export's name climbs out of its folder; the assertions below check that it
        // leaves no file outside the export folder.
        using (App app = new App("exportToObj?pair&[[0,0,0,FF0000,0],[1,0,0,00FF00,0]]", "exportToObj?../escape&[[0,0,0,FF0000,0]]"))
        {
            string folder = app.Sandbox + "/tmp/brilafen/export";
            Assert.Equal("ExportComplete-pair", app.Sent.Last());
            // Only pair.zip is in the folder: no loose .obj or .mtl is left beside it, and the
            // second export added nothing here.
            Assert.Equal(new[] { folder + "/pair.zip" }, Directory.GetFiles(folder));
            Assert.False(File.Exists(app.Sandbox + "/tmp/brilafen/escape.zip"));
            using (ZipArchive zip = ZipFile.OpenRead(folder + "/pair.zip"))
            {
                Assert.Equal(new[] { "pair.mtl", "pair.obj" }, zip.Entries.Select(e => e.Name).OrderBy(n => n));
                string[] obj = new StreamReader(zip.GetEntry("pair.obj").Open()).ReadToEnd().Split('\n');
                string mtl = new StreamReader(zip.GetEntry("pair.mtl").Open()).ReadToEnd();
                Assert.Equal("mtllib pair.mtl", obj[0]);
                // A 2 x 1 x 1 box has 12 corners. Its 10 outer squares, the two touching faces
                // left out, split into two triangles each would make the 20 faces. Each colour has
                // one usemtl line.
                Assert.Equal(12, obj.Count(l => l.StartsWith("v ")));
                Assert.Equal(20, obj.Count(l => l.StartsWith("f ")));
                Assert.Equal(2, obj.Count(l => l.StartsWith("usemtl ")));
                Assert.Contains("Kd 1.000 0.000 0.000", mtl);
                Assert.Contains("Kd 0.000 1.000 0.000", mtl);
            }
        }
    }

    [Fact]
    public void CaptureRecentresAndWritesATransparentPngOfTheSizeAsked()
    {
        using (App app = new App("LoadLevel-Editor", MODEL))
        {
            Camera.main.transform.position += new Vector3(40, 0, 0);
            // The second capture's path climbs out of the capture folder. Only one completion is
            // sent, and no file appears where that path points.
            app.Lines("captureScreenshot?64&32&shot.png&true", "captureScreenshot?8&8&../escape.png&true");
            Assert.Single(app.Sent, "BloxCaptureComplete");
            Assert.False(File.Exists(app.Sandbox + "/tmp/brilafen/escape.png"));
            // The camera was moved 40 units away before the capture, so being centred again means
            // the capture re-aimed it at the model.
            AssertCentred(App.Find<BloxManager>().getBoundBox());

            byte[] png = File.ReadAllBytes(app.Sandbox + "/tmp/brilafen/capture/shot.png");
            // After the 8-byte PNG signature and the IHDR chunk's length and type, the header
            // holds the width 64 and height 32 as big-endian ints, then bit depth 8 and colour
            // type 6, which is RGBA.
            Assert.Equal(new byte[] { 0, 0, 0, 64, 0, 0, 0, 32, 8, 6 }, png.Skip(16).Take(10));
            // IHDR ends at byte 33, so the next chunk's big-endian length is read there; its data
            // starts 8 bytes later, at 41, after the length and type fields.
            int length = png[33] << 24 | png[34] << 16 | png[35] << 8 | png[36];
            MemoryStream pixels = new MemoryStream();
            new ZLibStream(new MemoryStream(png, 41, length), CompressionMode.Decompress).CopyTo(pixels);
            byte[] raw = pixels.ToArray();
            // Each unfiltered row holds one filter byte and 4 bytes per pixel: 32 rows × (1 + 64 ×
            // 4) = 8224 bytes.
            Assert.Equal(32 * (1 + 64 * 4), raw.Length);
            // Pixel i is at row i / 64 and column i % 64. Its alpha is the fourth byte after the
            // row's filter byte, and every alpha must be 0.
            Assert.All(Enumerable.Range(0, 32 * 64), i => Assert.Equal(0, raw[i / 64 * (1 + 64 * 4) + 1 + i % 64 * 4 + 3]));
        }
    }

    [Fact]
    public void TheCameraTakesItsViewportModeAndResetByMessage()
    {
        using (App app = new App("LoadLevel-Editor", MODEL, "SetViewPort-256-192"))
        {
            Camera camera = Camera.main;
            Bounds bounds = App.Find<BloxManager>().getBoundBox();
            // The size in the message sets the camera's normalised rect; for this size the camera
            // takes the top-left quarter of the screen.
            Assert.Equal(new Rect(0, 0.5f, 0.5f, 0.5f), camera.rect);

            app.Lines("setCameraMode1");
            Assert.False(camera.isOrthoGraphic);
            // Mode 1 is perspective and mode 0 orthographic, and switching modes keeps the model
            // centred.
            AssertCentred(bounds);
            app.Lines("setCameraMode0");
            Assert.True(camera.isOrthoGraphic);

            camera.transform.RotateAround(Vector3.zero, Vector3.up, 30);
            // Reset undoes the turn around the origin: the rotation is back to identity and the
            // view is aimed at the bounds again.
            app.Lines("resetCamera?0&0");
            Assert.Equal(Quaternion.identity, camera.transform.rotation);
            AssertCentred(bounds);
        }
    }

    [Fact]
    public void TheModelTurnsMovesAndResetsByMessage()
    {
        using (App app = new App("LoadLevel-Editor", MODEL, "enableAutoRotate"))
        {
            Transform model = App.Find<BloxManager>().transform;
            float start = model.rotation.eulerAngles.y;
            app.Lines("@wait 1");
            // One second of auto-rotation lowers the yaw by 40 degrees; the check holds to two
            // decimal places.
            Assert.Equal(start - 40, model.rotation.eulerAngles.y, 2);
            app.Lines("disableAutoRotate");
            start = model.rotation.eulerAngles.y;
            app.Lines("@wait 1");
            Assert.Equal(start, model.rotation.eulerAngles.y);

            app.Lines("setBloxTransformPosition?1&2&3", "setBloxTransformRotation?0&90&0");
            App.Near(new Vector3(1, 2, 3), model.position);
            // Euler angles read back from a quaternion carry float error, so Near allows a small
            // distance.
            App.Near(new Vector3(0, 90, 0), model.rotation.eulerAngles);
            app.Lines("resetBloxTransform");
            Assert.Equal(Vector3.zero, model.position);
            Assert.Equal(Quaternion.identity, model.rotation);
        }
    }

    [Fact]
    public void SensitivityIsSetAndVerboseTurnsTheMessageLogOffAndOn()
    {
        using (App app = new App("SetEditorSensitivity-2.5", "setVerbose-false", "debug"))
        {
            Assert.Equal(2.5f, App.Find<LBModel>().toolsSettings.sensitivity);
            // Verbose off still lets this orientation text reach the log; it only silences the
            // "MESSAGE :" echo of each line received.
            Assert.Contains("LandscapeLeft", app.Log.ToString());
            Assert.DoesNotContain("MESSAGE : debug", app.Log.ToString());
            app.Lines("setVerbose-true", "debug");
            Assert.Contains("MESSAGE : debug", app.Log.ToString());
        }
    }

    [Fact]
    public void WebcamPlaysOnItsRendererAndTurnsWithTheDeviceAndAutoRotateTurns()
    {
        using (App app = new App())
        {
            GameObject screen = new GameObject("Screen");
            screen.AddComponent<MeshRenderer>();
            screen.AddComponent<Webcam>();
            GameObject spinner = new GameObject("Spinner");
            spinner.AddComponent<AutoRotate>();
            // The orientation is set before the frames run, so Webcam reads LandscapeRight during
            // the wait below.
            Input.deviceOrientation = DeviceOrientation.LandscapeRight;
            app.Lines("@wait 0.1");
            WebCamTexture texture = (WebCamTexture)screen.GetComponent<Renderer>().material.mainTexture;
            Assert.True(texture.isPlaying);
            // In LandscapeRight the webcam's object is turned 180 degrees about y, and in
            // LandscapeLeft it is back at identity.
            Assert.Equal(180, screen.transform.localRotation.eulerAngles.y, 3);
            // A tenth of a second of AutoRotate turns the spinner 9 degrees about x.
            App.Near(new Vector3(9, 0, 0), spinner.transform.rotation.eulerAngles);

            Input.deviceOrientation = DeviceOrientation.LandscapeLeft;
            app.Lines("@wait 0.1");
            Assert.Equal(Quaternion.identity, screen.transform.localRotation);
        }
    }

    [Fact]
    public void UtilitiesDoWhatTheirNamesSay()
    {
        // The comment line and the block comment are skipped, and each "x;y;z|RRGGBB|flag" row is
        // shifted by the offset: (1,2,3) lands at (2,2,3) with flag 1, making it landlocked, and
        // (4,5,6) lands at (5,5,6).
        Dictionary<Vector3int, VoxelData> voxels = BloxDataParser.parse("// a comment line\n/* a block */1;2;3|FF0000|1\n4;5;6|00FF00|0\n", null, new Vector3int(1, 0, 0));
        Assert.Equal(2, voxels.Count);
        Assert.True(voxels[new Vector3int(2, 2, 3)].isLandLocked);
        Assert.Equal(Color.green, voxels[new Vector3int(5, 5, 6)].VoxelStyle.color);

        Assert.Equal("007", NumberUtils.FillWithZeros(7, 3));
        // Padding only adds zeros; a number longer than the width is kept whole.
        Assert.Equal("1234", NumberUtils.FillWithZeros(1234, 3));

        Assert.True(TrigoUtils.IsAngleBetween(10, 0, 20));
        Assert.False(TrigoUtils.IsAngleBetween(30, 0, 20));
        // The range 160..-160 crosses 180, and -190 is the same angle as 170, so it falls inside;
        // 0 is on the other side of the circle, so it does not.
        Assert.True(TrigoUtils.IsAngleBetween(-190, 160, -160));
        Assert.False(TrigoUtils.IsAngleBetween(0, 160, -160));

        using (App app = new App())
        {
            GameObject parent = new GameObject("parent");
            parent.transform.position = new Vector3(1, 2, 3);
            new GameObject("child").transform.parent = parent.transform;
            // Each object is on a new line with its position, rotation and scale, and each child
            // is indented one tab deeper than its parent.
            Assert.Equal("\nparent - Pos : (1.0, 2.0, 3.0) - Rot : (0.0, 0.0, 0.0) - Scale : (1.0, 1.0, 1.0)"
                + "\n\tchild - Pos : (0.0, 0.0, 0.0) - Rot : (0.0, 0.0, 0.0) - Scale : (1.0, 1.0, 1.0)", GameObjectUtils.GameObjectToString(parent));
        }
    }
}
