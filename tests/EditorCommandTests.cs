/*
 * Drives the Editor scene only through message lines and asserts on the voxels that result. Each
 * test builds a fresh App, which runs the Editor with a four-voxel model and the SELECT tool, then
 * sends commands such as copy, cut, move, rotate, mirror and undo. Model reads the voxels held by
 * the BloxManager's renderer and Preview those held by the Cursor's renderer. Both give sorted
 * "x,y,z,RRGGBB" strings, so a lifted or copied selection shows in Preview until it is confirmed
 * or cancelled.
 */
using System.Collections.Generic;
using System.Linq;
using Brilafen.Editor;
using UnityEngine;
using Xunit;

// the Editor's commands by message, with the SELECT cursor over part of the model
public class EditorCommandTests
{
    /// <summary>
    /// The four voxels that Editor loads, in the sorted form Model returns. Tests compare the model
    /// with it after an undo or a cancel to show that nothing else changed.
    /// </summary>
    private const string ORIGINAL = "0,0,0,FF0000|1,0,0,FF0000|1,1,0,00FF00|5,0,0,0000FF";

    // three voxels inside the cursor, 3 x 3 x 3 at the origin, and one outside it
    private static App Editor()
    {
        // Tool 7 is SELECT, as ToolAndColourAreSetByMessage asserts, so the 3 x 3 x 3 cursor at
        // the origin covers the first three voxels and leaves (5,0,0) outside.
        return new App("LoadLevel-Editor", "LoadBloxData-[[0,0,0,FF0000,0],[1,0,0,FF0000,0],[1,1,0,00FF00,0],[5,0,0,0000FF,0]]",
            "SetEditorTool-7", "@wait 0.1");
    }

    // the model's voxels where they are, "x,y,z,RRGGBB" sorted and joined
    private static string Model()
    {
        return Join(App.Find<BloxManager>().bloxRenderer.bloxData.Voxels.Values);
    }

    private static string Preview()
    {
        return Join(App.Find<Cursor>().bloxRenderer.bloxData.Voxels.Values);
    }

    private static string Join(IEnumerable<VoxelData> pVoxels)
    {
        // getHexStringFromColor drops alpha, so only RGB is compared. The sort makes the string
        // independent of dictionary order, and an empty preview joins to "", which the cancel
        // checks compare against.
        return string.Join("|", pVoxels.Select(v => v.Position.x + "," + v.Position.y + "," + v.Position.z + "," + v.VoxelStyle.color.getHexStringFromColor()).OrderBy(v => v));
    }

    [Fact]
    public void ToolAndColourAreSetByMessage()
    {
        using (App app = Editor())
        {
            EditorManager editor = App.Find<EditorManager>();
            Cursor cursor = App.Find<Cursor>();
            Assert.Equal(EditorTool.SELECT, editor.SelectedTool);
            Assert.Equal(new Vector3int(3, 3, 3), cursor.getSize());
            Assert.True(cursor.selectionTop.activeInHierarchy);

            // Tool 3 is PEN_REMOVE. Changing to it shrinks the cursor to one cell and hides its
            // selection top, and the colour message sets the Editor's colour whatever the tool.
            app.Lines("SetEditorTool-3", "SetEditorColor-00FF00");
            Assert.Equal(EditorTool.PEN_REMOVE, editor.SelectedTool);
            Assert.Equal(new Vector3int(1, 1, 1), cursor.getSize());
            Assert.False(cursor.selectionTop.activeInHierarchy);
            Assert.Contains(cursor.GetComponentsInChildren(typeof(Renderer)), r => r.name == "FT");
            Assert.Equal(Color.green, editor.selectedColor);
        }
    }

    [Fact]
    public void UndoPutsBackTheLastActionAndRedoDoesItAgain()
    {
        using (App app = Editor())
        {
            app.Lines("EditorToolSelectionCut");
            Assert.Equal("5,0,0,0000FF", Model());
            app.Sent.Clear();
            app.Lines("EditorUndo");
            // Undo sends exactly these three messages, in this order, around its change to the
            // model.
            Assert.Equal(new[] { "ShowLoading", "needToSave", "HideLoading" }, app.Sent);
            Assert.Equal(ORIGINAL, Model());
            app.Lines("EditorRedo");
            Assert.Equal("5,0,0,0000FF", Model());
        }
    }

    [Fact]
    public void DivideMakesEightVoxelsOfEach()
    {
        using (App app = new App("LoadLevel-Editor", "LoadBloxData-[[0,0,0,FF0000,0],[1,0,0,00FF00,0]]", "EditorDivide"))
        {
            string model = Model();
            // Each voxel becomes a 2 x 2 x 2 block at twice its coordinates, so 2 voxels give 16.
            // Red (0,0,0) fills cells 0..1, taking in (1,1,1), and green (1,0,0) fills x 2..3,
            // taking in (3,1,1).
            Assert.Equal(16, model.Split('|').Length);
            Assert.Contains("1,1,1,FF0000", model);
            Assert.Contains("3,1,1,00FF00", model);
        }
    }

    [Fact]
    public void CopyCutAndPasteWorkOnWhatIsInsideTheCursor()
    {
        using (App app = Editor())
        {
            Cursor cursor = App.Find<Cursor>();
            app.Lines("EditorToolSelectionCopy", "EditorToolSelectionPaste");
            Assert.Equal(ORIGINAL, Model());
            // Copy leaves the model as it is, and the paste preview holds only the three voxels
            // inside the cursor.
            Assert.Equal("0,0,0,FF0000|1,0,0,FF0000|1,1,0,00FF00", Preview());
            app.Lines("EditorToolSelectionPasteCancel");
            Assert.Equal("", Preview());

            app.Lines("EditorToolSelectionCut");
            Assert.Equal("5,0,0,0000FF", Model());
            cursor.moveToPosition(new Vector3(0, 3, 0));
            app.Lines("EditorToolSelectionPaste", "EditorToolSelectionPasteConfirm");
            Assert.Equal("", Preview());
            // The paste lands relative to the cursor's new corner at y 3, so each cut voxel rises
            // by 3: for example, green (1,1,0) goes to (1,4,0).
            Assert.Equal("0,3,0,FF0000|1,3,0,FF0000|1,4,0,00FF00|5,0,0,0000FF", Model());
        }
    }

    [Fact]
    public void MoveLiftsTheSelectionAndSetsItDownOrBack()
    {
        using (App app = Editor())
        {
            app.Lines("EditorToolSelectionMove");
            Assert.Equal("5,0,0,0000FF", Model());
            Assert.Equal("0,0,0,FF0000|1,0,0,FF0000|1,1,0,00FF00", Preview());
            App.Find<Cursor>().moveToPosition(new Vector3(0, 0, 2));
            app.Lines("EditorToolSelectionMoveConfirm");
            Assert.Equal("0,0,2,FF0000|1,0,2,FF0000|1,1,2,00FF00|5,0,0,0000FF", Model());

            // The cursor is now at (0,0,2) and holds the moved voxels, so this move lifts them
            // again and the cancel puts them back where they were lifted.
            app.Lines("EditorToolSelectionMove", "EditorToolSelectionMoveCancel");
            Assert.Equal("", Preview());
            Assert.Equal("0,0,2,FF0000|1,0,2,FF0000|1,1,2,00FF00|5,0,0,0000FF", Model());
        }
    }

    [Fact]
    public void RotateTurnsThePreviewAndTheCursorAndOneUndoPutsAllBack()
    {
        using (App app = Editor())
        {
            Cursor cursor = App.Find<Cursor>();
            cursor.changeToSize(new Vector3(3, 2, 1));
            app.Lines("EditorToolSelectionRotate", "EditorToolSelectionRotateUp");
            // Rotating up swaps the y and z extents of the 3 x 2 x 1 cursor, giving 3 x 1 x 2. The
            // green voxel at height 1 goes to depth 1, and the red ones on the floor stay put.
            Assert.Equal("0,0,0,FF0000|1,0,0,FF0000|1,0,1,00FF00", Preview());
            Assert.Equal(new Vector3int(3, 1, 2), cursor.getSize());
            app.Lines("EditorToolSelectionRotateConfirm");
            Assert.Equal("0,0,0,FF0000|1,0,0,FF0000|1,0,1,00FF00|5,0,0,0000FF", Model());
            Assert.False(App.Find<EditorManager>().IsCursorSelectModeRotate);
            app.Lines("EditorUndo");
            Assert.Equal(ORIGINAL, Model());

            app.Lines("EditorToolSelectionRotate", "EditorToolSelectionRotateLeft", "EditorToolSelectionRotateCancel");
            Assert.Equal("", Preview());
            Assert.False(App.Find<EditorManager>().IsCursorSelectModeRotate);
            Assert.Equal(ORIGINAL, Model());
        }
    }

    [Fact]
    public void MirrorFlipsThePreviewAndOneUndoPutsAllBack()
    {
        using (App app = Editor())
        {
            app.Lines("EditorToolSelectionMirror", "EditorToolSelectionMirrorLeft");
            // The flip is across the 3-wide cursor, so x becomes 2 - x: red (0,0,0) goes to
            // (2,0,0), while the voxels at x 1 stay where they are.
            Assert.Equal("1,0,0,FF0000|1,1,0,00FF00|2,0,0,FF0000", Preview());
            app.Lines("EditorToolSelectionMirrorConfirm");
            Assert.Equal("1,0,0,FF0000|1,1,0,00FF00|2,0,0,FF0000|5,0,0,0000FF", Model());
            app.Lines("EditorUndo");
            Assert.Equal(ORIGINAL, Model());

            app.Lines("EditorToolSelectionMirror", "EditorToolSelectionMirrorUp", "EditorToolSelectionMirrorCancel");
            Assert.Equal("", Preview());
            Assert.Equal(ORIGINAL, Model());
        }
    }

    [Fact]
    public void PrefabModeFitsTheCursorToThePrefabAndShowsIt()
    {
        using (App app = Editor())
        {
            EditorManager editor = App.Find<EditorManager>();
            Cursor cursor = App.Find<Cursor>();
            editor.selectedPrefab = new BloxData(BloxDataParser.parseJSON("[[0,0,0,FF0000,0],[3,1,0,FF0000,0]]"));
            editor.SelectedMode = EditorMode.PREFAB;
            app.Lines("@wait 0.1");
            // Expected cursor size for this prefab: the x span 0..3 gives 4 and the y span 0..1
            // gives 2.
            Assert.Equal(new Vector3int(4, 2, 2), cursor.getSize());
            Assert.Equal("0,0,0,FF0000|3,1,0,FF0000", Preview());

            // Leaving PREFAB mode empties the cursor's preview.
            editor.SelectedMode = EditorMode.COLOR;
            app.Lines("@wait 0.1");
            Assert.Equal("", Preview());
        }
    }
}
