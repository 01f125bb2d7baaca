/*
 * Base MonoBehaviour for an editor UI that holds the selected tool, mode, colour and prefab, one
 * cursor, and one FlagInterface passed to each tool. Choosing a tool destroys the live instance
 * and initialises a freshly instantiated prefab copy with the flags and cursor. The cursor methods
 * forward calls to the cursor that init creates.
 */
using UnityEngine;
using System.Collections.Generic;
using Brilafen.Editor;

public class AbstractUIEditor : MonoBehaviour {
	
	protected EditorTool _selectedTool;
	protected EditorMode _selectedMode;

	protected AbstractTool _currentTool;

	public Cursor cursorPrefab;
	protected Cursor cursor;

	protected FlagInterface flags;

    public Color selectedColor;
    public BloxData selectedPrefab;

	public AbstractTool addTool;
	public AbstractTool removeTool;
	public AbstractTool  penAddTool;
	public AbstractTool penRemoveTool;
	public AbstractTool brushTool;
	public AbstractTool paintTool;
	public AbstractTool selectTool;

	/// <summary>
	/// Always creates the flags; only outside the Unity editor does it pick pen-add, colour mode
	/// and opaque white, then spawn the cursor at the origin on the cursor layer.
	/// </summary>
	protected void init () {
		flags = new FlagInterface ();
		if (!Application.isEditor) {
			SelectedTool = EditorTool.PEN_ADD;
			SelectedMode = EditorMode.COLOR;
			selectedColor = new Color (1f, 1f,1f, 1f);

			cursor = Instantiate (cursorPrefab) as Cursor;
			cursor.transform.parent = transform;
			cursor.transform.position = new Vector3 (0, 0, 0);
		
			cursor.gameObject.layer = LayerMask.NameToLayer ("cursor");
			// Setting SelectedTool above initialised the tool before the cursor existed, so it is
			// initialised again with the new cursor.
			_currentTool.init (flags, cursor);
		}
		
	}
	
	void Start () {
	
	}

	public void resetCursor(){
		// Reassigning the same value still runs the setter, which replaces the tool with a fresh
		// instance.
		SelectedTool = _selectedTool;
	}
	
	public void showCursor(){
		cursor.show ();
	}
	
	public void hideCursor(){
		cursor.hide ();
	}

    public Vector3int getCursorPosition() {
        return cursor.getPosition();
    }

    public Vector3int getCursorSize() {
        return cursor.getSize();
    }

    public void setPreview(Dictionary<Vector3int, VoxelData> pVoxelsToPreview) {
        cursor.preview(pVoxelsToPreview);
    }

	/// <summary>
	/// Reads the selected prefab's voxels, not what was passed to setPreview.
	/// </summary>
	public Dictionary<Vector3int, VoxelData> getPreview() {
		return selectedPrefab.Voxels;
	}

	public void resetPreview(){
		cursor.resetPreview ();
	}

	/// <summary>
	/// Each call instantiates a new copy of the matching prefab; a value with no case returns null
	/// and skips init.
	/// </summary>
	protected AbstractTool getCurrentTool(){
		AbstractTool selected = null;
		switch (_selectedTool) {
		case EditorTool.ADD :
			selected = Instantiate( addTool ) as AbstractTool;
			break;
		case EditorTool.REMOVE :
			selected = Instantiate( removeTool ) as AbstractTool;
			break;
		case EditorTool.PEN_ADD :
			selected = Instantiate( penAddTool ) as AbstractTool;
			break;
		case EditorTool.PEN_REMOVE :
			selected = Instantiate( penRemoveTool ) as AbstractTool;
			break;
		case EditorTool.BRUSH :
			selected = Instantiate( brushTool ) as AbstractTool;
			break;
		case EditorTool.PAINT :
			selected = Instantiate( paintTool ) as AbstractTool;
			break;
		case EditorTool.SELECT :
			selected = Instantiate( selectTool ) as AbstractTool;
			break;
		default:
			break;
		}
		
		if (selected != null) {
			selected.init (flags, cursor);
		}
		return selected;
	}

    /// <summary>
    /// Both properties read and write the FlagInterface object that every tool's init receives.
    /// </summary>
    public virtual bool IsCursorSelectModeMirror
    {
        get
        {
            return flags.isCursorSelectModeMirror;
        }
        set { flags.isCursorSelectModeMirror = value; }
    }
    public virtual bool IsCursorSelectModeRotate
    {
        get
        {
            return flags.isCursorSelectModeRotate;
        }
        set { flags.isCursorSelectModeRotate = value; }
    }

	public virtual EditorTool SelectedTool {
		get { return _selectedTool; }
		set {
      _selectedTool = value;
	    // The old instance is destroyed before the new one replaces it, even when the value is
	    // unchanged.
	    DestroyImmediate(_currentTool); 
			_currentTool = getCurrentTool();
		}
	}

	public virtual EditorMode SelectedMode {
		get { return _selectedMode; }
		set { _selectedMode = value;}
	}
}
