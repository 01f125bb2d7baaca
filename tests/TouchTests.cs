/*
 * Feeds touch lines through App and checks what each tool and viewer does with them. Editor loads
 * a fixed model, picks a tool by number and blue as the colour, so an added or painted voxel is
 * easy to tell apart. Tap sends down, up and a half-second wait, which lets a tool that waits for
 * a second tap settle on a single tap. Drags and two-finger gestures are built from @down, @move
 * and @up lines at the screen points of world positions. The checks read voxels from BloxManager,
 * the cursor's cell from Cursor, and the camera or model transform.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// the gestures that reach the Editor's tools, the Preview and the AvatarEditor
public class TouchTests
{
    // a red row (0..2, 0, 0), a green voxel above its start and one far to the right, out of the cursor's grid
    private static App Editor(int pTool)
    {
        return new App("LoadLevel-Editor", "LoadBloxData-[[0,0,0,FF0000,0],[1,0,0,FF0000,0],[2,0,0,FF0000,0],[0,1,0,00FF00,0],[8,0,0,00FF00,0]]",
            "SetEditorTool-" + pTool, "SetEditorColor-0000FF", "@wait 0.1");
    }

    private static Vector3int CursorCell()
    {
        // The cursor's cell is its grid position; several tests compare it with the cell the tool
        // should have moved to.
        return App.Find<Cursor>().getPosition();
    }

    [Fact]
    public void AddPutsAVoxelInFrontOfTheFaceTappedAndNothingOffTheModel()
    {
        using (App app = Editor(0))
        {
            // no multitap with this tool: the tap comes as the finger lifts
            app.Lines("@down " + App.At(new Vector3(1, 0, 0)), "@up");
            // The tap over voxel (1,0,0) hits its front face at z -0.5, so the new voxel goes one
            // cell towards the camera, at (1,0,-1), and the cursor follows it.
            Assert.Equal(Color.blue, App.Find<BloxManager>().getVoxel(new Vector3int(1, 0, -1)).VoxelStyle.color);
            Assert.Equal(new Vector3int(1, 0, -1), CursorCell());
            int count = app.Voxels().Count;
            app.Tap(new Vector3(5, 5, 0));
            // A tap over empty space away from the model adds nothing, so the voxel count is
            // unchanged.
            Assert.Equal(count, app.Voxels().Count);
            app.Lines("EditorUndo");
            Assert.Null(App.Find<BloxManager>().getVoxel(new Vector3int(1, 0, -1)));
        }
    }

    [Fact]
    public void RemoveTakesTheVoxelTapped()
    {
        using (App app = Editor(1))
        {
            app.Tap(new Vector3(2, 0, 0));
            Assert.Null(App.Find<BloxManager>().getVoxel(new Vector3int(2, 0, 0)));
            // Five voxels less the one tapped leaves four.
            Assert.Equal(4, app.Voxels().Count);
        }
    }

    [Fact]
    public void PenAddAddsOnTheCursorAndTheGridMovesToVoxelsAndDrawsInOneStep()
    {
        using (App app = Editor(2))
        {
            BloxManager blox = App.Find<BloxManager>();
            // The cursor is put on an empty cell first, so the tap there draws on the cursor
            // itself.
            App.Find<Cursor>().moveToPosition(new Vector3(0, 2, 0));
            app.Tap(new Vector3(0, 2, 0));
            Assert.NotNull(blox.getVoxel(new Vector3int(0, 2, 0)));
            app.Tap(new Vector3(8, 0, 0));
            // Tapping an existing voxel draws nothing; it moves the cursor to the cell in front of
            // the face that was hit.
            Assert.Equal(new Vector3int(8, 0, -1), CursorCell());
            app.Tap(new Vector3(5, 3, 0));
            Assert.NotNull(blox.getVoxel(new Vector3int(5, 3, -1)));
            // A tap over empty space draws on the cursor's grid plane, which is now at z -1, and
            // the cursor moves to the new voxel.
            Assert.Equal(new Vector3int(5, 3, -1), CursorCell());

            App.Find<Cursor>().moveToPosition(Vector3.zero);
            app.Lines("@down " + App.At(new Vector3(3, 2, 0)), "@move " + App.At(new Vector3(4, 2, 0)), "@move " + App.At(new Vector3(5, 2, 0)), "@up");
            Assert.Null(blox.getVoxel(new Vector3int(3, 2, 0)));
            Assert.NotNull(blox.getVoxel(new Vector3int(4, 2, 0)));
            // The cell under the first touch stays empty; only the cells the finger moves over get
            // voxels.
            Assert.NotNull(blox.getVoxel(new Vector3int(5, 2, 0)));
            app.Lines("EditorUndo");
            Assert.Null(blox.getVoxel(new Vector3int(4, 2, 0)));
            Assert.Null(blox.getVoxel(new Vector3int(5, 2, 0)));
            // One undo removes the whole stroke but keeps the voxel added by the earlier tap.
            Assert.NotNull(blox.getVoxel(new Vector3int(5, 3, -1)));
        }
    }

    [Fact]
    public void TheFirstToolPenAddsBeforeAnyToolIsChosen()
    {
        using (App app = new App("LoadLevel-Editor", "LoadBloxData-[[0,0,0,FF0000,0],[8,0,0,00FF00,0]]"))
        {
            app.Tap(new Vector3(8, 0, 0));
            app.Tap(new Vector3(5, 3, 0));
            // No tool message was sent, yet the same two taps give the pen-add result, with no
            // exception in the log.
            Assert.NotNull(App.Find<BloxManager>().getVoxel(new Vector3int(5, 3, -1)));
            Assert.DoesNotContain("Exception", app.Log.ToString());
        }
    }

    [Fact]
    public void PenRemoveTakesOnTheGridAndDrawingTakesInOneStep()
    {
        using (App app = Editor(3))
        {
            BloxManager blox = App.Find<BloxManager>();
            app.Tap(new Vector3(2, 0, 0));
            Assert.Null(blox.getVoxel(new Vector3int(2, 0, 0)));
            App.Find<Cursor>().moveToPosition(Vector3.zero);
            app.Lines("@down " + App.At(new Vector3(2, 0, 0)), "@move " + App.At(new Vector3(1, 0, 0)), "@move " + App.At(new Vector3(0, 0, 0)), "@up");
            // The tap took (2,0,0); the drag then clears the rest of the red row, leaving only the
            // two green voxels.
            Assert.Equal(new[] { "0,1,0,00FF00,0", "8,0,0,00FF00,0" }, app.Voxels());
            app.Lines("EditorUndo");
            // Undo restores the drag's red voxels (0,0,0) and (1,0,0) but not the voxel removed by
            // the tap: 2 green + 2 red = 4.
            Assert.Equal(4, app.Voxels().Count);
        }
    }

    [Fact]
    public void PaintFillsTheJoinedVoxelsOfTheSameColour()
    {
        using (App app = Editor(6))
        {
            app.Sent.Clear();
            app.Tap(new Vector3(1, 0, 0));
            Assert.Equal(new[] { "ShowLoading", "needToSave", "HideLoading" }, app.Sent);
            // The whole red row turns blue because its voxels touch and share a colour; the green
            // voxel above (0,0,0) is untouched.
            Assert.Equal(new[] { "0,0,0,0000FF,0", "0,1,0,00FF00,0", "1,0,0,0000FF,0", "2,0,0,0000FF,0", "8,0,0,00FF00,0" }, app.Voxels());
            app.Lines("EditorUndo");
            // One undo brings back all three red voxels together.
            Assert.Equal(3, app.Voxels().Count(v => v.Contains("FF0000")));
        }
    }

    [Fact]
    public void BrushRepaintsWhatTheFingerCrossesInOneStepAndATapRepaintsOne()
    {
        using (App app = Editor(8))
        {
            BloxManager blox = App.Find<BloxManager>();
            app.Lines("@down " + App.At(new Vector3(0, 1, 0)), "@move " + App.At(new Vector3(0, 0, 0)), "@move " + App.At(new Vector3(1, 0, 0)), "@up");
            Assert.Equal(Color.blue, blox.getVoxel(new Vector3int(0, 0, 0)).VoxelStyle.color);
            Assert.Equal(Color.blue, blox.getVoxel(new Vector3int(1, 0, 0)).VoxelStyle.color);
            // (2,0,0) was not crossed, so it stays red.
            Assert.Equal(Color.red, blox.getVoxel(new Vector3int(2, 0, 0)).VoxelStyle.color);
            app.Lines("EditorUndo");
            Assert.Equal(Color.red, blox.getVoxel(new Vector3int(0, 0, 0)).VoxelStyle.color);
            Assert.Equal(Color.red, blox.getVoxel(new Vector3int(1, 0, 0)).VoxelStyle.color);
            app.Tap(new Vector3(2, 0, 0));
            // A single tap repaints only the voxel under it.
            Assert.Equal(Color.blue, blox.getVoxel(new Vector3int(2, 0, 0)).VoxelStyle.color);
        }
    }

    [Fact]
    public void SelectFitsTheCursorByTapsAndMovesAndResizesItByDrags()
    {
        using (App app = Editor(7))
        {
            Cursor cursor = App.Find<Cursor>();
            Vector3 tap = new Vector3(1, 0, 0);
            app.Lines("@down " + App.At(tap), "@up", "@down " + App.At(tap), "@up", "@wait 0.5");
            Assert.Equal(new Vector3int(0, 0, 0), cursor.getPosition());
            // A double tap fits the cursor to the voxels joined to the one tapped: the red row
            // plus the green voxel above it span x 0..2 and y 0..1, giving 3 x 2 x 1 from (0,0,0).
            Assert.Equal(new Vector3int(3, 2, 1), cursor.getSize());
            app.Lines("@down " + App.At(tap), "@up", "@down " + App.At(tap), "@up", "@down " + App.At(tap), "@up", "@wait 0.5");
            // A triple tap fits the whole model: x 0..8 takes in (8,0,0), giving width 9.
            Assert.Equal(new Vector3int(9, 2, 1), cursor.getSize());

            // the face that looks at the camera moves the cursor
            cursor.changeToSize(Vector3.one);
            app.Lines("@down " + App.At(Vector3.zero), "@move " + App.At(new Vector3(1, 0, 0)), "@move " + App.At(new Vector3(1, 1, 0)), "@up");
            Assert.Equal(new Vector3int(1, 1, 0), cursor.getPosition());
            // The drag moves the cursor by whole cells with the finger while its size stays 1 x 1
            // x 1.
            Assert.Equal(new Vector3int(1, 1, 1), cursor.getSize());

            // seen from the side, the right face resizes it
            Camera.main.transform.RotateAround(cursor.transform.position, Vector3.up, -30);
            // After the camera turn, this point lies on the cursor's +x face, which now faces the
            // camera partly, so a drag along x stretches the cursor.
            Vector3 side = cursor.transform.position + new Vector3(0.5f, 0, 0.2f);
            app.Lines("@down " + App.At(side), "@move " + App.At(side + Vector3.right), "@move " + App.At(side + Vector3.right * 2), "@up");
            Assert.Equal(new Vector3int(1, 1, 0), cursor.getPosition());
            // Two cells of drag to the right take the width from 1 to 3, and the position stays
            // put.
            Assert.Equal(new Vector3int(3, 1, 1), cursor.getSize());
        }
    }

    [Fact]
    public void EditorCameraTurnsMovesZoomsRollsAndResetsOnShake()
    {
        using (App app = Editor(0))
        {
            Transform camera = Camera.main.transform;
            Vector3 start = camera.position;
            app.Lines("@down 500 400", "@move 600 400", "@up");
            // One finger dragged 100 pixels turns the camera by 100 × 10 / 30 ≈ 33.33 degrees
            // about y; the check below shows it orbits at an unchanged distance from the origin.
            Assert.Equal(100 * 10 / 30f, camera.rotation.eulerAngles.y, 2);
            Assert.Equal(Vector3.Distance(start, Vector3.zero), Vector3.Distance(camera.position, Vector3.zero), 3);

            Vector3 before = camera.position;
            app.Lines("@down 400 400 600 400", "@move 430 400 630 400", "@up");
            // Two fingers moved 30 pixels to the right pan the camera left along its own right
            // axis by one tenth of the orthographic size.
            App.Near(before - camera.rotation * Vector3.right * Camera.main.orthographicSize / 10, camera.position);

            float size = Camera.main.orthographicSize;
            app.Lines("@down 400 400 600 400", "@move 450 400 550 400", "@up");
            // Fingers closing from 200 to 100 pixels apart widen the orthographic size, which
            // zooms out.
            Assert.True(Camera.main.orthographicSize > size);
            for (int i = 0; i < 10; i++)
            {
                app.Lines("@down 400 400 600 400", "@move 300 400 700 400", "@up");
            }
            // Repeated spreads shrink the size until it stops at the settings' minZoom.
            Assert.Equal(App.Find<LBModel>().toolsSettings.minZoom, Camera.main.orthographicSize);

            app.Lines("@down 400 400 600 400", "@move 400 430 600 370", "@up");
            // Fingers moving in opposite vertical directions roll the camera about its view axis.
            Assert.NotEqual(0, camera.rotation.eulerAngles.z, 1);

            app.Lines("@shake", "@wait 0.1");
            Assert.Equal(Quaternion.identity, camera.rotation);
            // A shake puts the camera back at the rotation and position it started with.
            Assert.Equal(start, camera.position);
        }
    }

    [Fact]
    public void LongTapTakesTheColourUnderTheFingerUntilItLifts()
    {
        using (App app = Editor(2))
        {
            EditorManager editor = App.Find<EditorManager>();
            app.Lines("@down " + App.At(new Vector3(-4, 3, 0)), "@wait 0.6");
            // The long tap over empty space picks blue, the colour already chosen, and tells the
            // native side with a slot-colour message.
            Assert.Equal(Color.blue, editor.selectedColor);
            Assert.Equal("EditorSetCurrentSlotColor0000FF", app.Sent.Last());
            app.Lines("@up", "@down " + App.At(new Vector3(0, 1, 0)), "@wait 0.6");
            Assert.Equal(Color.green, editor.selectedColor);
            // A long tap over the green voxel picks green.
            Assert.Equal("EditorSetCurrentSlotColor00FF00", app.Sent.Last());
            app.Lines("@up");
            int sent = app.Sent.Count;
            app.Lines("@wait 0.5");
            // Once the finger lifts, the half-second wait sends nothing more.
            Assert.Equal(sent, app.Sent.Count);
        }
    }

    /// <summary>
    /// Same voxels as MessageTests' MODEL, placed away from the origin so that centring the model
    /// shows.
    /// </summary>
    private const string FAR_MODEL = "LoadBloxData-[[10,0,0,FF0000,0],[11,0,0,FF0000,0],[10,1,0,00FF00,0]]";

    // the model centred on its container, in the view; the gestures that both viewers share
    private static void AssertViewerGestures(App app, float pMove)
    {
        BloxManager blox = App.Find<BloxManager>();
        Transform view = Camera.main.transform;
        // The renderer is offset by minus the bounds' centre (10.5, 0.5, 0), so the model sits
        // centred on its container's origin.
        App.Near(new Vector3(-10.5f, -0.5f, 0), blox.bloxRenderer.transform.localPosition);
        // The origin, where the centred model sits, projects to the screen point the test expects
        // for the view's middle, 100 units in front of the camera.
        App.Near(new Vector3(512, 384, 100), Camera.main.WorldToScreenPoint(Vector3.zero));

        app.Lines("@down 500 400", "@move 600 400", "@up");
        // Here the same 100-pixel drag turns the model instead of the camera, by -33.33 degrees,
        // which reads back as 360 - 33.33.
        Assert.Equal(360 - 100 * 10 / 30f, blox.transform.rotation.eulerAngles.y, 2);
        Vector3 before = view.position;
        app.Lines("@down 400 400 600 400", "@move 430 400 630 400", "@up");
        // The pan is scaled by pMove: 1 for the Preview and 0.1 for the AvatarEditor.
        App.Near(before - Vector3.right * Camera.main.orthographicSize * pMove, view.position);
        Quaternion turned = blox.transform.rotation;
        app.Lines("@down 400 400 600 400", "@move 400 430 600 370", "@up");
        Assert.NotEqual(turned, blox.transform.rotation);
        float size = Camera.main.orthographicSize;
        app.Lines("@down 400 400 600 400", "@move 300 400 700 400", "@up");
        // In the viewers, spreading the fingers lowers the orthographic size, which zooms in.
        Assert.True(Camera.main.orthographicSize < size);
    }

    [Fact]
    public void PreviewTurnsMovesRollsAndZoomsTheCentredModel()
    {
        using (App app = new App("LoadLevel-Preview", FAR_MODEL))
        {
            AssertViewerGestures(app, 1);
        }
    }

    [Fact]
    public void AvatarEditorDoesTheSameAndATapResetsTheView()
    {
        using (App app = new App("LoadLevel-AvatarEditor", FAR_MODEL))
        {
            Vector3 start = Camera.main.transform.position;
            float size = Camera.main.orthographicSize;
            AssertViewerGestures(app, 0.1f);
            app.Tap(Vector3.zero);
            Assert.Equal(start, Camera.main.transform.position);
            // The tap resets the view: the camera's start position and size come back, and the
            // model's turn is undone.
            Assert.Equal(size, Camera.main.orthographicSize);
            Assert.Equal(Quaternion.identity, App.Find<BloxManager>().transform.rotation);

            float fieldOfView = Camera.main.fieldOfView;
            app.Lines("setCameraMode1");
            Assert.NotEqual(fieldOfView, Camera.main.fieldOfView);
            app.Tap(Vector3.zero);
            // In perspective mode the tap also puts back the field of view that the mode change
            // altered.
            Assert.Equal(fieldOfView, Camera.main.fieldOfView);
        }
    }
}
