/*
 * Mutable state holder of public fields for swipe, grid, cursor selection, brush, touch and
 * camera-start values; AbstractUIEditor creates one, hands it to each tool it initialises, and
 * sets the rotate and mirror flags.
 */
using UnityEngine;

public class FlagInterface {
	
	public bool _isSwipeModeTranslate = false;
	public bool _isSwipeFirstDispatch = true;
	
	public bool _isGridMode = false;

	public Vector3 camStartPos;
	public Quaternion camStartRot;
	
	public bool isCursorSelectMoveMode = false;
	public bool isCursorSelectSizeMode = false;
	
	public Vector3 cursorHitPoint;
	public Vector3 lookDir;
	public Vector3 cursorHitNormal;
	
	public bool isCursorSelectModeRotate = false;
	public bool isCursorSelectModeMirror = false;
	
	public bool _isBrushFirstIn = false;
	public bool _isFirstTouchCursor = false;
	public bool _isLongTap = false;
	
	public Color _prevSelectedColor;
	
	public Vector2 rotateMirrorStartPos;
}
