using UnityEngine;
using System.Collections;
using System;
using System.Reflection;
using Brilafen.Editor;
using System.Collections.Generic;

/// <summary>
/// <para> This class serve as the base for every tool, it contain the basic behavior of each supported gesture,<br />
/// Also it provide some functionality that can than be used by the inheriting tool. </para>
/// </summary>
public class AbstractTool : MonoBehaviour {

    /// <summary>
    /// <para> Texture of the Color picker that is used as a tooltip when the user do a longTap gesture.</para>
    /// </summary>
    public Texture colorPicker;


    /// <summary>
    /// <para> Contain the directions to iterate into in order to get the neighbours of a block <br />
    /// correponding to the block in the axis of their normal.</para>
    /// </summary>
    private Vector3[] faceNeighbours = {Vector3.up, Vector3.down, Vector3.forward, Vector3.back, Vector3.left, Vector3.right};

    /// <summary>
    /// <para> Contain the directions to iterate into in order to get the neighbours of a block <br />
    /// corresponding to the block in the axis of their 12 edges.</para>
    /// </summary>
    private Vector3[] edgeNeighbours = {Vector3.up + Vector3.forward, Vector3.up + Vector3.back, Vector3.up + Vector3.left, Vector3.up + Vector3.right, 
		Vector3.forward + Vector3.left, Vector3.forward + Vector3.right, Vector3.back + Vector3.left, Vector3.back + Vector3.right,
		Vector3.down + Vector3.forward, Vector3.down + Vector3.back, Vector3.down + Vector3.left, Vector3.down + Vector3.right};

    /// <summary>
    /// <para> Contain the directions to iterate into in order to get the neighbours of a block <br />
    /// corresponding to the block in the axis of their 8 vertex.</para>
    /// </summary>
    private Vector3[] vertexNeighbours = {Vector3.up + Vector3.forward + Vector3.left, Vector3.up + Vector3.forward + Vector3.right,
		Vector3.up + Vector3.back + Vector3.left, Vector3.up + Vector3.back + Vector3.right,
		Vector3.down + Vector3.forward + Vector3.left, Vector3.down + Vector3.forward + Vector3.right,
		Vector3.down + Vector3.back + Vector3.left, Vector3.down + Vector3.back + Vector3.right };

    /// <summary>
    /// <para> Pointer to the LBAppManager </para>
    /// </summary>
    protected LBAppManager appManager;

    /// <summary>
    /// <para> Pointer to the LBModel </para>
    /// </summary>
    protected LBModel model;

    /// <summary>
    /// <para> Position of the voxel selected (in grid coordinate) </para>
    /// </summary>
    protected Vector3int _selectedVoxel;

    /// <summary>
    /// <para> Pointer to the main Cursor object. </para>
    /// </summary>
    protected Cursor cursor;

    /// <summary>
    /// <para> Pointer to the main FlagInterface object </para>
    /// </summary>
    protected FlagInterface _flags;

    /// <summary>
    /// <para> Pointer to the BloxCamera main object </para>
    /// </summary>
    protected BloxCamera _bloxCamera;

    /// <summary>
    /// <para> Pointer to the AbstractUIEditor main object </para>
    /// </summary>
    protected AbstractUIEditor _interface;

    /// <summary>
    /// <para> Should be call when a tool is loaded.</para>
    /// <para> Initialize the flags and the basic needed variables </para>
    /// </summary>
    public virtual void init(FlagInterface flags, Cursor pCursor) {
        _flags = flags;
        _bloxCamera = FindObjectOfType(typeof(BloxCamera)) as BloxCamera;
        appManager = FindObjectOfType(typeof(LBAppManager)) as LBAppManager;
        model = FindObjectOfType(typeof(LBModel)) as LBModel;
        _selectedVoxel = Vector3int.zero;
        _interface = FindObjectOfType(typeof(AbstractUIEditor)) as AbstractUIEditor;
        cursor = pCursor;
    }

    /// <summary>
    /// <para> Implementing the unity's OnGUI method in order to use the GUI drawTexture method in this class. </para>
    /// </summary>
    private void OnGUI() {
        if (_flags._isLongTap) {
            if (Input.touchCount == 1) {
                int layerMaskBox = 1 << LayerMask.NameToLayer("chunk");
                Touch oneTouch = Input.GetTouch(0);
                Ray ray = Camera.main.ScreenPointToRay(oneTouch.position);
                RaycastHit hit = new RaycastHit();
                if (Physics.Raycast(ray, out hit, Mathf.Infinity, layerMaskBox)) {
                    BloxManager bm = FindObjectOfType(typeof(BloxManager)) as BloxManager;
                    _selectedVoxel = (hit.point - hit.normal / 2.0f).ToGrid();
                    VoxelData voxelData = bm.getVoxel(_selectedVoxel);
                    GUI.color = voxelData.VoxelStyle.color;
                    // We send the message to the External Interface in order to update 
                    // the view, and the user can see which color is currently selected.
                    _interface.selectedColor = voxelData.VoxelStyle.color;
                    appManager.externalInterface.send("EditorSetCurrentSlotColor" + voxelData.VoxelStyle.color.getHexStringFromColor());
                } else {
                    GUI.color = Color.white;
                    _interface.selectedColor = _flags._prevSelectedColor;
                    appManager.externalInterface.send("EditorSetCurrentSlotColor" + _flags._prevSelectedColor.getHexStringFromColor());
                }
                // The width and the height of the tooltip is fixed,
                // matching the one of the image used as the selector (Color picker).
                GUI.DrawTexture(new Rect(oneTouch.position.x - 120, Camera.main.pixelHeight - oneTouch.position.y - 120, 241, 241), colorPicker);
            }
        } else {
            _flags._prevSelectedColor = _interface.selectedColor;
        }
    }

    public virtual void shake(Gesture gesture) {
        _bloxCamera.reset(false);
        _bloxCamera.centerBlox(false, Camera.main.pixelWidth, Camera.main.pixelHeight, 1.4f);
    }

    public virtual void touch(Gesture gesture) {
        Touch oneTouch = Input.GetTouch(0);

        _flags._isSwipeModeTranslate = false;
        _flags._isSwipeFirstDispatch = true;
        _flags.isCursorSelectMoveMode = false;
        _flags.isCursorSelectSizeMode = false;
        // Everywhere we raycast in order to find the block or the cursor.
        _flags._isFirstTouchCursor = false;
        Ray ray = Camera.main.ScreenPointToRay(oneTouch.position);
        RaycastHit hit = new RaycastHit();
        // If the selected tool is the cursor (SELECT) or we are in the Prefab editor mode.
        if (_interface.SelectedTool == EditorTool.SELECT || _interface.SelectedMode == EditorMode.PREFAB) {
            int layerMaskBox = 1 << LayerMask.NameToLayer("cursor");
            if (Physics.Raycast(ray, out hit, Mathf.Infinity, layerMaskBox)) {
                _flags.cursorHitPoint = hit.point;
                _flags.rotateMirrorStartPos = Camera.main.WorldToScreenPoint(_flags.cursorHitPoint);
                _flags.lookDir = Camera.main.gameObject.LookDirection(true);
                _flags.cursorHitNormal = hit.normal;
                // If the normal is the opposite of the look direction, we are in MoveMode.
                if (_flags.cursorHitNormal == -_flags.lookDir) {
                    _flags.isCursorSelectMoveMode = true;
                } else { // Else we are in SizeMode.
                    _flags.isCursorSelectSizeMode = true;
                }
                _flags._isFirstTouchCursor = true;
            }
        } else { // Else it is the other Mode, Object creation and editor, with every tool.
            int layerMask = 1 << LayerMask.NameToLayer("grid");
            if (Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask)) {
                _flags._isGridMode = true;
            }
        }
        // If the brush tool is selected, check whether the touch starts on a block.
        if (_interface.SelectedTool == EditorTool.BRUSH) {
            int layerMaskBox = 1 << LayerMask.NameToLayer("chunk");
            if (Physics.Raycast(ray, out hit, Mathf.Infinity, layerMaskBox)) {
                _flags._isBrushFirstIn = true;
            } else {
                _flags._isBrushFirstIn = false;
            }
        }
    }

    /// <summary>
    /// <para> Function not yet implemented </para>
    /// </summary>
    public virtual void tap(Gesture gesture) {

    }

    /// <summary>
    /// <para> Custom behavior currently not used by our interface./ </para>
    /// </summary>
    public virtual void longTap(Gesture gesture) {

    }

    /// <summary>
    /// <para> One finger turns the camera about the cursor's center, two fingers move it. </para>
    /// </summary>
    public virtual void swipe(Gesture gesture) {
        if (!_flags._isLongTap) {
            Touch touch = Input.GetTouch(0);
            if (Input.touchCount == 1 && !_flags._isSwipeModeTranslate) {
                Vector3int center = cursor.getPosition() + new Vector3int((int)cursor.width, (int)cursor.height, (int)cursor.depth) / 2;
                Vector3 pivot = new Vector3(center.x, center.y, center.z);
                Vector3 axis = _bloxCamera.mainCamera.transform.TransformDirection(new Vector3(-touch.deltaPosition.y, touch.deltaPosition.x, 0.0f));
                _bloxCamera.mainCamera.transform.RotateAround(pivot, axis, model.toolsSettings.RotateSpeed * touch.deltaPosition.magnitude * Time.deltaTime);
            } else if (Input.touchCount == 2 || _flags._isSwipeModeTranslate) {
                _flags._isSwipeModeTranslate = true;
                _bloxCamera.mainCamera.transform.Translate(-touch.deltaPosition * Time.deltaTime * (_bloxCamera.OrthographicSize / 10));
            }
        }
    }

    /// <summary>
    /// <para> Modify the field of view of the camera Zooming in or out depending on <br />
    /// whether the gesture was a pinch to zoom or to unzoom. </para>
    /// </summary>
    public virtual void pinch(Gesture gesture) {
        if (!_flags._isLongTap) {
            Touch firstFingure = Input.GetTouch(0);
            Touch secondFingure = Input.GetTouch(1);

            float distance = Vector2.Distance(firstFingure.deltaPosition, secondFingure.deltaPosition) * Time.deltaTime;
            int normalZoom = (gesture.direction == Vector3.back) ? 1 : -1;
            float camZoom = 1.0f + Mathf.Clamp(normalZoom * distance, -150, 150) * model.toolsSettings.ZoomSpeed / 150f;

            if (_bloxCamera.isOrthographic) {
                _bloxCamera.OrthographicSize = (_bloxCamera.OrthographicSize * camZoom < model.toolsSettings.minZoom) ? model.toolsSettings.minZoom : _bloxCamera.OrthographicSize * camZoom;
            } else {
                _bloxCamera.FieldOfView = Mathf.Max(0, (_bloxCamera.FieldOfView * camZoom < model.toolsSettings.minZoom) ? model.toolsSettings.minZoom : _bloxCamera.FieldOfView * camZoom);
            }
        }
    }

    /// <summary>
    /// <para> Rotate the camera "Highway style" </para>
    /// </summary>
    public virtual void rotate(Gesture gesture) {
        if (!_flags._isLongTap) {
            Touch firstFingure = Input.GetTouch(0);
            Touch secondFingure = Input.GetTouch(1);

            Vector2 begin = (firstFingure.position - firstFingure.deltaPosition + (secondFingure.position - secondFingure.deltaPosition)) / 2;
            Vector2 final = (firstFingure.position + secondFingure.position) / 2;
            float first = TrigoUtils.Angle(new Vector2(1, 0), firstFingure.position - firstFingure.deltaPosition - begin);
            float snd = TrigoUtils.Angle(new Vector2(1, 0), firstFingure.position - final);
            float res = first - snd;
            if (Mathf.Sign(first) != Mathf.Sign(snd)) {
                res = first + snd;
            }

            _bloxCamera.transform.RotateAround(_bloxCamera.transform.position, _bloxCamera.transform.TransformDirection(Vector3.forward), res * Time.deltaTime * model.toolsSettings.RotateSpeed * 4);
        }
    }

    /// <summary>
    /// <para> Reset the gesture flag </para>
    /// </summary>
    public virtual void release(Gesture gesture) {
        _flags._isSwipeModeTranslate = false;
        _flags._isSwipeFirstDispatch = true;
        _flags._isGridMode = false;
        _flags._isBrushFirstIn = false;
        _flags._isFirstTouchCursor = false;
        _flags._isLongTap = false;
    }

    /// <summary>
    /// <para> Used with the cursor When "selected", resize or translate the cursor depending on where we touch it. </para>
    /// </summary>
    protected IEnumerator select(Gesture gesture) {
        yield return new WaitForSeconds(0.01f);
        Ray ray = _bloxCamera.mainCamera.ScreenPointToRay(gesture.touch.Value.position);
        RaycastHit hit = new RaycastHit();
        int layerMaskBox = 1 << LayerMask.NameToLayer("chunk");

        if (Physics.Raycast(ray, out hit, Mathf.Infinity, layerMaskBox)) {
            Vector3 minSelect = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
            Vector3 maxSelect = new Vector3(float.NegativeInfinity, float.NegativeInfinity, float.NegativeInfinity);
            _selectedVoxel = (hit.point - hit.normal / 2.0f).ToGrid();

            // Using a breadth-first search to find the max and the min of the objects to encapsulate.
            Dictionary<Vector3int, VoxelData> voxelsTreated = new Dictionary<Vector3int, VoxelData>();
            Queue<VoxelData> voxelQueue = new Queue<VoxelData>();
            BloxManager bloxManager = FindObjectOfType(typeof(BloxManager)) as BloxManager;
            VoxelData firstVoxel = bloxManager.getVoxel(_selectedVoxel);
            firstVoxel.isTreated = true;
            voxelsTreated.Add(firstVoxel.Position, firstVoxel);
            voxelQueue.Enqueue(firstVoxel);

            while (voxelQueue.Count > 0) {
                VoxelData voxel = voxelQueue.Dequeue();
                minSelect = new Vector3(Mathf.Min(minSelect.x, voxel.Position.x), Mathf.Min(minSelect.y, voxel.Position.y), Mathf.Min(minSelect.z, voxel.Position.z));
                maxSelect = new Vector3(Mathf.Max(maxSelect.x, voxel.Position.x), Mathf.Max(maxSelect.y, voxel.Position.y), Mathf.Max(maxSelect.z, voxel.Position.z));
                checkNeighbours(voxel, ArrayUtils.Concat(faceNeighbours, edgeNeighbours, vertexNeighbours), ref voxelsTreated, ref voxelQueue);
            }
            // Don't forget to reset the variable "isTreated", otherwise an other research would give incoherent results
            foreach (VoxelData voxel in voxelsTreated.Values) {
                voxel.isTreated = false;
            }
            cursor.moveToPosition(minSelect);
            cursor.changeToSize(maxSelect - minSelect + Vector3.one);
        }
        appManager.externalInterface.send("HideLoading");
    }

    /// <summary>
    /// <para> Select all the voxel of the project and encapsulate it in the cursor. </para>
    /// </summary>
    protected IEnumerator selectAll() {
        yield return new WaitForSeconds(0.01f);
        Vector3 minSelect = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
        Vector3 maxSelect = new Vector3(float.NegativeInfinity, float.NegativeInfinity, float.NegativeInfinity);
        BloxManager bloxManager = FindObjectOfType(typeof(BloxManager)) as BloxManager;

        // Iterate on every voxel and encapsulate them in the cursor.
        foreach (VoxelData voxel in bloxManager.bloxRenderer.bloxData.Voxels.Values) {
            minSelect = new Vector3(Mathf.Min(minSelect.x, voxel.Position.x), Mathf.Min(minSelect.y, voxel.Position.y), Mathf.Min(minSelect.z, voxel.Position.z));
            maxSelect = new Vector3(Mathf.Max(maxSelect.x, voxel.Position.x), Mathf.Max(maxSelect.y, voxel.Position.y), Mathf.Max(maxSelect.z, voxel.Position.z));
        }
        cursor.moveToPosition(minSelect);
        cursor.changeToSize(maxSelect - minSelect + Vector3.one);
        appManager.externalInterface.send("HideLoading");
    }

    /// <summary>
    /// <para> Check the neighbours of a voxel and enqueue them. </para>
    /// </summary>
    /// <param name="pVoxel"> The voxel to check neighbours </param>
    /// <param name="pDirections"> The directions to go </param>
    /// <param name="pVoxelsTreated"> Dict of treated voxel in order to avoid duplication </param>
    /// <param name="pVoxelQueue"> Voxel to be treated </param>
    protected void checkNeighbours(VoxelData pVoxel, Vector3[] pDirections, ref Dictionary<Vector3int, VoxelData> pVoxelsTreated, ref Queue<VoxelData> pVoxelQueue) {
        BloxManager bloxManager = FindObjectOfType(typeof(BloxManager)) as BloxManager;

        foreach (Vector3 direction in pDirections) {
            VoxelData curentVoxel = bloxManager.getVoxel(pVoxel.Position + direction);
            if (curentVoxel != null && !curentVoxel.isLandLocked && !curentVoxel.isTreated) {
                curentVoxel.isTreated = true;
                pVoxelsTreated.Add(curentVoxel.Position, curentVoxel);
                pVoxelQueue.Enqueue(curentVoxel);
            }
        }
    }
}
