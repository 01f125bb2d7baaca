using UnityEngine;
using Brilafen.Editor; //operation, mode...
	
//the manager for the editor, handle the different selected tool and mode, and call the action as needed
public class EditorManager : AbstractUIEditor
{	
	public GestureRecognizer gestureRecognizer;

	//for the selection system, call by selection interface when asked
	private BloxManager _bloxManager;
	
	//center only once
	private BloxCamera bloxCamera;
	private bool isCentered;

	private Bounds bloxBounds;

	//test
	private bool isDefaultLoaded;

	//initialize, gestures and camera
	void Start ()
	{
		// Locks the editor to landscape before anything else initializes.
		Screen.orientation = ScreenOrientation.LandscapeLeft;
		init ();

		bloxCamera =  FindObjectOfType(typeof(BloxCamera)) as BloxCamera;

		// In the Unity editor nothing is instantiated, and gestureRecognizer keeps the assigned
		// reference. The SelectedTool setter still writes isMultitapEnabled to it.
		if( !Application.isEditor){
			gestureRecognizer = Instantiate(gestureRecognizer) as GestureRecognizer;
			gestureRecognizer.transform.parent = transform;
			gestureRecognizer.Delegate = onGestureRecognized;
		}
	}

	//while there is no bloxmanager, try to find it
	void Update ()
	{		
		// Searched every frame until found. isCentered is reset so that a newly found manager gets
		// centered.
		if(!_bloxManager){
			_bloxManager = FindObjectOfType(typeof(BloxManager)) as BloxManager;
			isCentered = false;
		}else{
			//test
			if( Application.isEditor && !isDefaultLoaded){
				// In the Unity editor only, the DefaultBlox resource is loaded once as test data.
				TextAsset textAsset = (TextAsset) Resources.Load("DefaultBlox");
				_bloxManager.initBlox(textAsset.text);
				
				isDefaultLoaded = true;
			}

			//camera center one time, once loaded and then blox renderers have been created
			if( !isCentered && _bloxManager.bloxRenderer  && _bloxManager.bloxRenderer.GetComponentsInChildren(typeof(Renderer)).Length != 0){
				
				Cursor gridManager = FindObjectOfType(typeof(Cursor)) as Cursor;
				if (gridManager) {
				}

				bloxCamera.centerBlox(false, Camera.main.pixelWidth, Camera.main.pixelHeight, 1.4f);
				isCentered = true;
			}
		}
	}

	//call the current tool method for each gesture, not raycast with the mouse
	private void onGestureRecognized(Gesture gesture){
		
		// Requires _currentTool to be set. Gesture types not listed are ignored.
		switch(gesture.type){	
		case Gesture.Type.SHAKE:
			_currentTool.shake(gesture);
			break;
		case Gesture.Type.TOUCH:
			_currentTool.touch(gesture);
			break;
		case Gesture.Type.TAP:
			_currentTool.tap(gesture);
			break;
		case Gesture.Type.LONG_TAP:
			_currentTool.longTap(gesture);
			break;
		case Gesture.Type.SWIPE:
			_currentTool.swipe(gesture);
			break;
		case Gesture.Type.PINCH:
			_currentTool.pinch(gesture);
			break;
		case Gesture.Type.ROTATE:
			_currentTool.rotate(gesture);
			break;
		case Gesture.Type.RELEASE:
			_currentTool.release(gesture);
			break;	
		default:
			break;
		}
		
	}
    //the predefined tools for the editor
	public override EditorTool SelectedTool {
		get{ return _selectedTool; }
		set {
			// The base setter runs first so that _selectedTool already holds the new tool for the
			// switch below.
			base.SelectedTool = value;

			// Multitap is on by default; only ADD and REMOVE turn it off.
			gestureRecognizer.isMultitapEnabled = true;
			//this should go in the cursor class, but it's much more easy here
			//setting default
			if(cursor != null){
				// The cursor is reset to defaults on every change, so each case only states how
				// its tool differs.
				cursor.setSize (1);
				cursor.hideFaces ();
				cursor.hideGrids ();
				cursor.showEdges ();
			}

			//setting for currentTool
			switch (_selectedTool) {
			case EditorTool.ADD:			
				gestureRecognizer.isMultitapEnabled = false;
				if(cursor != null){
					cursor.hideEdges ();
				}
				break;
			case EditorTool.REMOVE:
				gestureRecognizer.isMultitapEnabled = false;
				if(cursor != null){
					cursor.hideEdges ();
				}
				break;
			case EditorTool.PEN_ADD:
				if(cursor != null){
					cursor.showGrids ();
				}
				break;
			case EditorTool.PEN_REMOVE:
				if(cursor != null){
					cursor.showGrids ();
				}
				break;
			case EditorTool.BRUSH:
				if(cursor != null){
					cursor.hideEdges ();
				}
				break;
			case EditorTool.PAINT:
				if(cursor != null){
					cursor.hideEdges ();
				}
				break;	
			case EditorTool.SELECT:
				if(cursor != null){
					cursor.setSize (3);
					cursor.showFaces ();
				}
				break;
			default:
				break;
			}
			
			if(cursor != null){
				cursor.show ();
			}
		}
	}

	//the predefined modes for the editor
	public override EditorMode SelectedMode {
				get{ return _selectedMode; }
				set {
					base.SelectedMode = value;
			
					if(_selectedMode == EditorMode.COLOR){
						if(cursor != null){
							cursor.resetPreview();
						}
						if(_selectedTool != EditorTool.SELECT){//select was not reseting tools
							// Reassigning the tool reapplies its cursor settings, which the
							// preview reset removed.
							SelectedTool = _selectedTool;
						}
					}else{
						// Starting at one makes the cursor at least 2 on every axis. For example,
						// a prefab whose largest coordinates are (3,0,1) gives (3,1,1) and a
						// cursor size of (4,2,2).
						Vector3 maxVoxel = Vector3.one;
						foreach(VoxelData voxel in selectedPrefab.Voxels.Values){
							maxVoxel = new Vector3(Mathf.Max (maxVoxel.x, voxel.Position.x), Mathf.Max (maxVoxel.y, voxel.Position.y), Mathf.Max (maxVoxel.z, voxel.Position.z));
						}
						if(cursor != null){
							cursor.hideGrids();
							cursor.resetPreview();
							cursor.changeToSize(maxVoxel + Vector3.one);		
							cursor.preview(selectedPrefab.Voxels);
						}
					}
				}
		}
}
