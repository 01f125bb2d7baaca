// The host: Unity's player and the native iPad app. It builds the app's object, kept across the scenes, and the four
// scenes that ProjectEIDelegate loads (no scene files), then takes lines:
//   @down x y [x2 y2]   fingers touch        @move x y [x2 y2]   they move        @up   they lift
//   @shake              one frame of strong acceleration                          @wait s   s seconds of frames
//   any other line      a message from the native app, then a tenth of a second of frames
// Each other @ line runs one frame. The screen is 1024 x 768, landscape.
using System;
using System.Globalization;
using UnityEngine;

public class Host
{
    /// <summary>
    /// The persistent app object: Line sends native messages to it, and it carries the app manager,
    /// the interface, the message delegate and the model.
    /// </summary>
    private readonly GameObject _app;

    public Host(string pSandbox, ExternalInterfaceDelegate pOutput)
    {
        // The current thread and threads created later both read numbers in the invariant culture,
        // so float.Parse in Line and Fingers takes "0.5" as a half under any machine locale.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Player.Boot(pSandbox);
        Screen.width = 1024;
        Screen.height = 768;
        Screen.orientation = ScreenOrientation.LandscapeLeft;
        Player.AddScene("StandBy", delegate { });
        Player.AddScene("Editor", BuildEditor);
        Player.AddScene("Preview", BuildPreview);
        Player.AddScene("AvatarEditor", BuildAvatarEditor);

        _app = new GameObject("AppManager");
        LBAppManager appManager = _app.AddComponent<LBAppManager>();
        // pOutput becomes the interface's delegate, so every ExternalInterface.send reaches it.
        // Program passes Console.WriteLine.
        appManager.externalInterface = _app.AddComponent<ExternalInterface>();
        appManager.externalInterface.Delegate = pOutput;
        _app.AddComponent<ProjectEIDelegate>();
        LBModel model = _app.AddComponent<LBModel>();
        model.toolsSettings = new ToolsSettings { sensitivity = 1, minZoom = 1, maxZoom = 100, zoomSpeed = 10, rotateSpeed = 10 };

        Application.LoadLevel("StandBy");
        Player.Frame();
    }

    public void Line(string pLine)
    {
        // A plain line reaches each component on the app object that has a method named
        // ExternalInterfaceDelegate.
        if (!pLine.StartsWith("@"))
        {
            // as UnitySendMessage does
            _app.SendMessage("ExternalInterfaceDelegate", pLine);
            Run(0.1f);
            return;
        }
        // Empty entries are dropped, so "@down  10   20" still gives down, 10, 20. A lone "@"
        // gives no words and falls to the default.
        string[] words = pLine.Substring(1).Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (words.Length > 0 ? words[0] : string.Empty)
        {
            case "down":
            case "move":
                Fingers(words);
                break;
            case "up":
                // Every finger is marked Ended with no movement for one frame. GestureRecognizer
                // needs that frame to end the sequence, make a tap of a still touch and send
                // RELEASE.
                for (int i = 0; i < Input.touches.Length; i++)
                {
                    Input.touches[i].phase = TouchPhase.Ended;
                    Input.touches[i].deltaPosition = new Vector2(0, 0);
                }
                Player.Frame();
                // The touches are cleared only after that frame, so later frames have none, and a
                // waiting multitap can be sent once its time runs out.
                Input.touches = new Touch[0];
                break;
            case "shake":
                // (3, 0, -1) has a magnitude of about 3.16, above the recognizer's 2 g, for one
                // frame. The rest value has magnitude 1, so exactly one SHAKE is sent.
                Input.acceleration = new Vector3(3, 0, -1);
                Player.Frame();
                Input.acceleration = new Vector3(0, 0, -1);
                break;
            case "wait":
                // With no argument, words[1] throws, and float.Parse throws on text that is not a
                // number. Nothing in Line catches either.
                Run(float.Parse(words[1]));
                break;
            default:
                Player.Frame();
                break;
        }
    }

    // one second of frames, so that what was started ends
    public void End()
    {
        Run(1f);
    }

    private static void Run(float pSeconds)
    {
        // Time.deltaTime is read after each frame and summed until the sum reaches pSeconds. The
        // 1e-4 margin keeps rounding in the sum from adding a frame: with a deltaTime of 0.02,
        // Run(0.1f) runs five frames even if five deltas sum to a hair under 0.1. Zero or negative
        // seconds run no frame.
        for (float t = 0; t < pSeconds - 1e-4f; t += Time.deltaTime)
        {
            Player.Frame();
        }
    }

    // a finger already down moves from where it was; a new one lands; then they hold still
    private static void Fingers(string[] pWords)
    {
        // Each finger takes two numbers, so an odd trailing number is ignored: "@down 10 20 30"
        // gives one finger at (10, 20), and "@down" alone gives none.
        Touch[] touches = new Touch[(pWords.Length - 1) / 2];
        for (int i = 0; i < touches.Length; i++)
        {
            touches[i].position = new Vector2(float.Parse(pWords[1 + 2 * i]), float.Parse(pWords[2 + 2 * i]));
            // "@down" keeps Began even for fingers already down. "@move" makes a finger at an
            // existing index Moved or Stationary, and an extra finger still lands as Began.
            touches[i].phase = TouchPhase.Began;
            if (pWords[0] == "move" && i < Input.touches.Length)
            {
                // From (100, 100) on the last frame, "@move 110 100" gives a delta of (10, 0) and
                // Moved.
                touches[i].deltaPosition = touches[i].position - Input.touches[i].position;
                touches[i].phase = touches[i].deltaPosition == new Vector2(0, 0) ? TouchPhase.Stationary : TouchPhase.Moved;
            }
        }
        Input.touches = touches;
        Player.Frame();
        // A Moved phase left here would make GestureRecognizer send a SWIPE in each frame that
        // read it. Stationary with a zero delta sends none.
        for (int i = 0; i < touches.Length; i++)
        {
            touches[i].phase = TouchPhase.Stationary;
            touches[i].deltaPosition = new Vector2(0, 0);
        }
    }

    /// <summary>
    /// Tagged MainCamera so that Camera.main finds it. It sits at z = -100 with no rotation,
    /// looking along +z. An orthographic size of 10 shows 20 units of height, about 26.7 units wide
    /// on the 1024 x 768 screen.
    /// </summary>
    private static BloxCamera CameraRig()
    {
        GameObject rig = new GameObject("Main Camera");
        rig.tag = "MainCamera";
        rig.transform.position = new Vector3(0, 0, -100);
        Camera camera = rig.AddComponent<Camera>();
        camera.isOrthoGraphic = true;
        camera.orthographicSize = 10;
        BloxCamera bloxCamera = rig.AddComponent<BloxCamera>();
        bloxCamera.mainCamera = camera;
        return bloxCamera;
    }

    /// <summary>
    /// Each scene build makes its own manager, with a child Container as bloxContainer and a new
    /// renderer prefab.
    /// </summary>
    private static T Manager<T>() where T : BloxManager
    {
        GameObject go = new GameObject("BloxManager");
        GameObject container = new GameObject("Container");
        container.transform.parent = go.transform;
        T manager = go.AddComponent<T>();
        manager.bloxContainer = container;
        manager.bloxRendererPrefab = BloxRendererPrefab();
        return manager;
    }

    private static BloxRenderer BloxRendererPrefab()
    {
        GameObject chunk = Player.Prefab("Chunk");
        chunk.AddComponent<MeshFilter>();
        chunk.AddComponent<MeshRenderer>();
        chunk.AddComponent<MeshCollider>();
        BloxRenderer renderer = Player.Prefab("BloxRenderer").AddComponent<BloxRenderer>();
        renderer.chunkRenderer = chunk.AddComponent<ChunkRenderer>();
        return renderer;
    }

    private static GestureRecognizer GestureRecognizerPrefab()
    {
        return Player.Prefab("GestureRecognizer").AddComponent<GestureRecognizer>();
    }

    private static void BuildEditor()
    {
        CameraRig();
        Manager<BloxManager>();
        EditorManager editor = new GameObject("EditorManager").AddComponent<EditorManager>();
        editor.cursorPrefab = CursorPrefab();
        editor.addTool = Tool<AddTool>();
        editor.removeTool = Tool<RemoveTool>();
        editor.penAddTool = Tool<PenAddTool>();
        editor.penRemoveTool = Tool<PenRemoveTool>();
        editor.brushTool = Tool<BrushTool>();
        editor.paintTool = Tool<PaintTool>();
        editor.selectTool = Tool<SelectTool>();
        editor.gestureRecognizer = GestureRecognizerPrefab();
    }

    private static void BuildPreview()
    {
        BloxCamera rig = CameraRig();
        Manager<BloxManager>();
        PreviewManager preview = new GameObject("PreviewManager").AddComponent<PreviewManager>();
        preview.user = rig.gameObject;
        preview.gestureRecognizer = GestureRecognizerPrefab();
    }

    private static void BuildAvatarEditor()
    {
        BloxCamera rig = CameraRig();
        Manager<BloxAvatarManager>();
        AvatarPreviewManager preview = new GameObject("AvatarPreviewManager").AddComponent<AvatarPreviewManager>();
        preview.user = rig.gameObject;
        preview.gestureRecognizer = GestureRecognizerPrefab();
    }

    private static T Tool<T>() where T : AbstractTool
    {
        // The prefab is named after the type, such as "AddTool". Each tool gets its own 241 x 241
        // ARGB32 colorPicker texture with no mipmaps.
        T tool = Player.Prefab(typeof(T).Name).AddComponent<T>();
        tool.colorPicker = new Texture2D(241, 241, TextureFormat.ARGB32, false);
        return tool;
    }

    // the cursor: a box on its own layer, six selection faces, six grid planes on the layer grid (the one facing the
    // camera lies on the cursor's near side, so that a tap on it, less half its normal, is in the cursor's cell), the
    // edge prefab and the preview renderer
    private static Cursor CursorPrefab()
    {
        GameObject go = Player.Prefab("Cursor");
        go.AddComponent<BoxCollider>();
        // The selection faces sit at the cursor's centre, turned into the three axis planes. The
        // grids are the same planes moved half a cell out onto each face of the unit box.
        GameObject top = Part(go, "SelectionTop", Vector3.zero, Vector3.zero);
        GameObject bottom = Part(go, "SelectionBottom", Vector3.zero, Vector3.zero);
        GameObject left = Part(go, "SelectionLeft", Vector3.zero, new Vector3(0, 0, 90));
        GameObject right = Part(go, "SelectionRight", Vector3.zero, new Vector3(0, 0, 90));
        GameObject back = Part(go, "SelectionBack", Vector3.zero, new Vector3(90, 0, 0));
        GameObject front = Part(go, "SelectionFront", Vector3.zero, new Vector3(90, 0, 0));
        GameObject[] grids = {
            Grid(go, "GridTop", new Vector3(0, 0.5f, 0), Vector3.zero),
            Grid(go, "GridBottom", new Vector3(0, -0.5f, 0), Vector3.zero),
            Grid(go, "GridLeft", new Vector3(-0.5f, 0, 0), new Vector3(0, 0, 90)),
            Grid(go, "GridRight", new Vector3(0.5f, 0, 0), new Vector3(0, 0, 90)),
            Grid(go, "GridBack", new Vector3(0, 0, -0.5f), new Vector3(90, 0, 0)),
            Grid(go, "GridFront", new Vector3(0, 0, 0.5f), new Vector3(90, 0, 0))
        };
        Cursor cursor = go.AddComponent<Cursor>();
        cursor.selectionTop = top;
        cursor.selectionBottom = bottom;
        cursor.selectionLeft = left;
        cursor.selectionRight = right;
        cursor.selectionBack = back;
        cursor.selectionFront = front;
        cursor.GridTop = grids[0];
        cursor.GridBottom = grids[1];
        cursor.GridLeft = grids[2];
        cursor.GridRight = grids[3];
        cursor.GridBack = grids[4];
        cursor.GridFront = grids[5];
        cursor.grids = grids;
        GameObject edge = Player.Prefab("Edge");
        edge.AddComponent<MeshRenderer>();
        cursor.cursorBound = edge;
        cursor.bloxRenderer = BloxRendererPrefab();
        cursor.frontColor = new Color(1, 1, 1, 80f / 255f);
        cursor.otherColor = new Color(1, 1, 1, 25f / 255f);
        return cursor;
    }

    private static GameObject Part(GameObject pParent, string pName, Vector3 pPosition, Vector3 pRotation)
    {
        GameObject part = new GameObject(pName);
        part.transform.parent = pParent.transform;
        part.transform.localPosition = pPosition;
        part.transform.localRotation = Quaternion.Euler(pRotation);
        part.AddComponent<MeshRenderer>();
        return part;
    }

    private static GameObject Grid(GameObject pParent, string pName, Vector3 pPosition, Vector3 pRotation)
    {
        GameObject grid = Part(pParent, pName, pPosition, pRotation);
        grid.layer = LayerMask.NameToLayer("grid");
        // A flat 11 x 11 collider with no thickness. (0, 0, 90) stands it up facing x, and (90, 0,
        // 0) stands it up facing z. Seen from z = -100, GridBack is the near face: a hit at (2.3,
        // 1.1, -0.5) with normal (0, 0, -1), less half the normal, is (2.3, 1.1, 0), the cell (2,
        // 1, 0) of a cursor at z = 0.
        grid.AddComponent<BoxCollider>().size = new Vector3(11, 0, 11);
        return grid;
    }
}
