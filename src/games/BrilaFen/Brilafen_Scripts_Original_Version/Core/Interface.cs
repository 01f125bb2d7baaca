/*
 * Connects touch gestures and the editor's tool and mode state to the voxel editor's cursor and
 * camera. On a device build, Start finds the camera, clones the gesture recognizer and routes each
 * recognized gesture to the current tool. Update waits for a BloxManager and centers the camera
 * once its blocks have renderers. The tool and mode setters set the cursor's size, grids, faces
 * and preview.
 */
using UnityEngine;
using System;




public class Interface : AbstractUIEditor {

	// PROPERTIES -----------------------------------
	
	//feature attr
	public GestureRecognizer gestureRecognizer;
	
	//core attr
	private BloxManager _bloxManager;
	private BloxCamera bloxCamera;
	private bool isCentered = false;
	
	// VARIABLES -----------------------------------
	public Texture colorPicker;
	
	/// <summary>
	/// init() from the base class runs first; gesture and camera setup happens only outside the
	/// Unity editor.
	/// </summary>
	private void Start () {
		init();
		if (!Application.isEditor) {
			bloxCamera = FindObjectOfType(typeof(BloxCamera)) as BloxCamera;
			// The field is replaced by a clone of the assigned prefab, and the clone is parented
			// under this object.
			gestureRecognizer = Instantiate(gestureRecognizer) as GestureRecognizer;
			gestureRecognizer.transform.parent = transform;
			gestureRecognizer.Delegate = new GestureRecognized(onGestureRecognized);
		}
	}

	private void Update() {
		// Unity's object check is false when the manager is missing or destroyed; finding it again
		// clears isCentered so the new blocks are centered.
		if(!_bloxManager) {
			_bloxManager = FindObjectOfType(typeof(BloxManager)) as BloxManager;
			isCentered = false;
		}
		else if(!isCentered && _bloxManager.bloxRenderer.GetComponentsInChildren(typeof(Renderer)).Length != 0) {
			isCentered = true;
			bloxCamera.centerBlox(false, Camera.main.pixelWidth, Camera.main.pixelHeight, 1.1f);
		}
	}

	/** EVENT HANDLERS
	 * 
	 * 
	 */
	private void onGestureRecognized(Gesture gesture) {
		// Each gesture type calls the tool method of the same name; any other type is ignored.
		AbstractTool currentTool = getCurrentTool();
		switch(gesture.type) {
			case Gesture.Type.SHAKE:
				currentTool.shake(gesture);
				break;
			case Gesture.Type.TOUCH:
				currentTool.touch(gesture);
				break;
			case Gesture.Type.TAP:
				currentTool.tap(gesture);
				break;
			case Gesture.Type.LONG_TAP:
				currentTool.longTap(gesture);
				break;
			case Gesture.Type.SWIPE:
				currentTool.swipe(gesture);
				break;
			case Gesture.Type.PINCH:
				currentTool.pinch(gesture);
				break;
			case Gesture.Type.ROTATE:
				currentTool.rotate(gesture);
				break;
			case Gesture.Type.RELEASE:
				currentTool.release(gesture);
				break;
		}
	}
	
	/** OVERRIDES
	 * 
	 * 
	 */
	public override Brilafen.Editor.EditorTool SelectedTool {
		get {
			return _selectedTool;
		}
		set {
			_selectedTool = value;
			// Multitap starts on for every tool, and only ADD and REMOVE turn it off.
			gestureRecognizer.isMultitapEnabled = true;
			switch(_selectedTool) {
				case Brilafen.Editor.EditorTool.ADD:
					gestureRecognizer.isMultitapEnabled = false;
					cursor.setSize(1);
					cursor.hideGrids();
					cursor.hideFaces();
					break;
				case Brilafen.Editor.EditorTool.REMOVE:
					gestureRecognizer.isMultitapEnabled = false;
					cursor.setSize(1);
					cursor.hideGrids();
					cursor.hideFaces();
					break;
				case Brilafen.Editor.EditorTool.PEN_ADD:
					cursor.setSize(1);
					cursor.showGrids();
					cursor.hideFaces();
					break;
				case Brilafen.Editor.EditorTool.PEN_REMOVE:
					cursor.setSize(1);
					cursor.showGrids();
					cursor.hideFaces();
					break;
				case Brilafen.Editor.EditorTool.BRUSH:
					cursor.setSize(1);
					cursor.hideGrids();
					cursor.hideFaces();
					break;
				case Brilafen.Editor.EditorTool.PAINT:
					cursor.setSize(1);
					cursor.hideGrids();
					cursor.hideFaces();
					break;
				case Brilafen.Editor.EditorTool.SELECT:
					// SELECT uses a size-3 cursor with faces shown; the other listed tools use
					// size 1.
					cursor.setSize(3);
					cursor.hideGrids();
					cursor.showFaces();
					break;
				default:
					break;
			}
			// The cursor is shown for any tool, including ones the switch does not list.
			cursor.show();
		}
	}
	
	public override Brilafen.Editor.EditorMode SelectedMode {
		get {
			return _selectedMode;
		}
		set {
			_selectedMode = value;
			if(_selectedMode == Brilafen.Editor.EditorMode.COLOR) {
				cursor.resetPreview();
				// Assigning the tool again re-applies its cursor setup after the preview reset;
				// SELECT is skipped.
				if(_selectedTool != Brilafen.Editor.EditorTool.SELECT) {
					SelectedTool = _selectedTool;
				}
			}
			else {
				cursor.hideGrids();
				cursor.resetPreview();
				// Takes the largest voxel position on each axis, starting from (1,1,1). For voxels
				// at (0,0,0) and (2,0,1) the result is (2,1,1), so the cursor size becomes
				// (3,2,2).
				Vector3 position = Vector3.one;
				foreach(VoxelData voxel in selectedPrefab.Voxels.Values) {
					position = new Vector3(Mathf.Max(position.x, voxel.Position.x), Mathf.Max(position.y, voxel.Position.y), Mathf.Max(position.z, voxel.Position.z));
				}
				cursor.changeToSize(position + Vector3.one);
				cursor.preview(selectedPrefab.Voxels);
			}
		}
	}
	
}
