/*
 * Draws a box-shaped selection cursor on a voxel grid and uses a child BloxRenderer to hold,
 * rotate and mirror a block of voxels inside it. The box is made of twelve edge bars, six face
 * objects, a set of grids and a BoxCollider, all sized from the width, height and depth floats.
 * Start builds the edge bars, lays out all the parts, then creates the renderer; the size-changing
 * methods here re-run that layout afterwards. Each frame, Update uses the camera's look direction
 * either to show one grid or to tint the faces. Preview, rotate and mirror send "ShowLoading",
 * then do their voxel work in a coroutine after a short wait and send "HideLoading".
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Cursor : MonoBehaviour {

	private const float FRONT_FACE_ALPHA 	= 80.0f/255.0f;
	private const float OTHER_FACE_ALPHA 	= 25.0f/255.0f;
	
	/// <summary>
	/// Update gives frontColor to the one face whose side matches the camera's look direction, and
	/// otherColor to the other five.
	/// </summary>
	public Color frontColor, otherColor;
	
	// GUI Cursor parts --------------------------------
	public GameObject cursorBound;
	
	public GameObject selectionCube;
	public GameObject selectionTop;
	public GameObject selectionBottom;
	public GameObject selectionLeft;
	public GameObject selectionRight;
	public GameObject selectionBack;
	public GameObject selectionFront;
	
	public GameObject 
		GridTop,
		GridBottom,
		GridLeft,
		GridRight,
		GridBack,
		GridFront;
	/// <summary>
	/// Update turns off every entry of this array and then turns on at most one of the six named
	/// grids, so a named grid missing from the array would stay visible once shown.
	/// </summary>
	public GameObject[] grids;
	
	/// <summary>
	/// This starts as a prefab reference; Start replaces it with a scene instance that preview,
	/// rotate and mirror then work on.
	/// </summary>
	public BloxRenderer bloxRenderer;
	/// <summary>
	/// Twelve edge bars made by createBound and placed by resetBounds: four at the near z plane,
	/// four at the far z plane, and four that run along z.
	/// </summary>
	private GameObject
		boundFT,	boundFR,	boundFB,	boundFL,
		boundBT,	boundBR,	boundBB,	boundBL,
		boundLT,	boundLB,	boundRT,	boundRB;
		
	/// <summary>
	/// The values 0, 1 and 2 select the axis in moveInDirectionBy and changeSizeBy.
	/// </summary>
	public enum Direction : int{
		x = 0,
		y = 1,
		z = 2
	};
	
	// CORE ATTRIBUTE
	
	public float
		width = 1, height = 1, depth = 1;
	/// <summary>
	/// Follows the GameObject's active state as set by hide and show.
	/// </summary>
	public bool isCursorVisible = true;
	/// <summary>
	/// Chooses which branch Update runs: grid switching or face tinting.
	/// </summary>
	private bool _showGrids = true;
	
	private AppManagerIOS _appManager;
	/// <summary>
	/// Set by preview and cleared by resetPreview. While it is set, the four size methods do
	/// nothing; movement, rotate and mirror ignore it.
	/// </summary>
	private bool _isLocked;
	
	public bool IsLocked {
		get {
			return _isLocked;
		}
	}
		
	// PUBLIC METHODS ---------------------------------
	// Use this for initialization
	public void Start () {
		// preview, rotate and mirror all read externalInterface through this field, so an
		// AppManagerIOS must exist in the scene before they are called.
		_appManager = FindObjectOfType(typeof(AppManagerIOS)) as AppManagerIOS;
		
		// createBounds must run before resetBounds, which writes to every edge bar; a size method
		// called before Start would reach unassigned bars.
		createBounds();
		resetBounds();
		
		// Instantiate returns a copy, so from here on the field refers to the scene copy and no
		// longer to the prefab.
		bloxRenderer = Instantiate(bloxRenderer, Vector3.zero, Quaternion.identity) as BloxRenderer;
		// The renderer starts with an empty voxel dictionary.
		bloxRenderer.bloxData = new BloxData(new Dictionary<Vector3int, VoxelData>());
		bloxRenderer.transform.parent = transform;
		bloxRenderer.transform.localPosition = Vector3.zero;
	}
	
	public void hide() {
		isCursorVisible = false;
		// Deactivating the GameObject also stops Update and any running coroutines on this
		// component.
		gameObject.SetActive(false);
	}
	
	public void show() {
		isCursorVisible = true;
		gameObject.SetActive(true);
	}
	
	public void hideGrids() {
		_showGrids = false;
		// While _showGrids is false, Update leaves every grid off.
		foreach(GameObject grid in grids){
			grid.SetActive(false);
		}
	}
	
	public void showGrids() {
		_showGrids = true;
		foreach(GameObject grid in grids){
			grid.SetActive(true);
		}
	}
	
	public void showEdges() {
		boundFT.SetActive(true);
		boundFR.SetActive(true);
		boundFB.SetActive(true);
		boundFL.SetActive(true);
		boundBT.SetActive(true);
		boundBR.SetActive(true);
		boundBB.SetActive(true);
		boundBL.SetActive(true);
		boundLT.SetActive(true);
		boundLB.SetActive(true);
		boundRT.SetActive(true);
		boundRB.SetActive(true);
	}
	
	public void hideEdges() {
		boundFT.SetActive(false);
		boundFR.SetActive(false);
		boundFB.SetActive(false);
		boundFL.SetActive(false);
		boundBT.SetActive(false);
		boundBR.SetActive(false);
		boundBB.SetActive(false);
		boundBL.SetActive(false);
		boundLT.SetActive(false);
		boundLB.SetActive(false);
		boundRT.SetActive(false);
		boundRB.SetActive(false);
	}
	
	public void showFaces() {
		selectionBack.SetActive(true);
		selectionBottom.SetActive(true);
		selectionFront.SetActive(true);
		selectionLeft.SetActive(true);
		selectionRight.SetActive(true);
		selectionTop.SetActive(true);
	}
	
	public void hideFaces() {
		selectionBack.SetActive(false);
		selectionBottom.SetActive(false);
		selectionFront.SetActive(false);
		selectionLeft.SetActive(false);
		selectionRight.SetActive(false);
		selectionTop.SetActive(false);
	}
	
	/// <summary>
	/// Setting a colour through .material gives each bar its own material instance, so only this
	/// cursor's edges are tinted.
	/// </summary>
	public void SetColor(Color pColor) {
		boundFT.renderer.material.color = pColor;
		boundFR.renderer.material.color = pColor;
		boundFB.renderer.material.color = pColor;
		boundFL.renderer.material.color = pColor;
		boundBT.renderer.material.color = pColor;
		boundBR.renderer.material.color = pColor;
		boundBB.renderer.material.color = pColor;
		boundBL.renderer.material.color = pColor;
		boundLT.renderer.material.color = pColor;
		boundLB.renderer.material.color = pColor;
		boundRT.renderer.material.color = pColor;
		boundRB.renderer.material.color = pColor;
	}
	
	// Update is called once per frame
	public void Update () {
		// Each comparison below tests for an exact unit axis, so only an axis-aligned result
		// enables a grid or picks a front face.
		Vector3 lookDirection = GameObjectUtils.LookDirection(Camera.main.gameObject, false);
		
		// All grids are switched off first, then at most one is switched on by name against the
		// look direction; for example, looking along +x enables GridLeft.
		if(_showGrids) {
			foreach(GameObject grid in grids){
				grid.SetActive(false);
			}
			
			if(lookDirection == Vector3.right)
				GridLeft.SetActive(true);
			if(lookDirection == Vector3.left)
				GridRight.SetActive(true);
			if(lookDirection == Vector3.up)
				GridBottom.SetActive(true);
			if(lookDirection == Vector3.down)
				GridTop.SetActive(true);
			if(lookDirection == Vector3.forward)
				GridBack.SetActive(true);
			if(lookDirection == Vector3.back)
				GridFront.SetActive(true);
		}
		else {
			// Face tinting: for example, looking along +z colours selectionBack with frontColor
			// and the other five faces with otherColor.
			selectionBack.renderer.material.color 		= (lookDirection == Vector3.forward) 	? frontColor : otherColor;
			selectionBottom.renderer.material.color 	= (lookDirection == Vector3.up) 		? frontColor : otherColor;
			selectionFront.renderer.material.color 		= (lookDirection == Vector3.back) 		? frontColor : otherColor;
			selectionLeft.renderer.material.color 		= (lookDirection == Vector3.right) 		? frontColor : otherColor;
			selectionRight.renderer.material.color 		= (lookDirection == Vector3.left) 		? frontColor : otherColor;
			selectionTop.renderer.material.color 		= (lookDirection == Vector3.down) 		? frontColor : otherColor;
		}
	}

	/** BLOX PREVIEW METHODS
	 * 
	 * 
	 */
	public void preview(Dictionary<Vector3int, VoxelData> pVoxelsToPreview) {
		// The lock goes on before the work starts, so size changes are refused while the preview
		// is shown.
		_isLocked = true;
		// show() runs before StartCoroutine, because a coroutine cannot start on an inactive
		// GameObject.
		show();
		_appManager.externalInterface.send("ShowLoading");
		StartCoroutine(doPreview(pVoxelsToPreview));
	}
	
	private IEnumerator doPreview(Dictionary<Vector3int, VoxelData> pVoxelsToPreview) {
		// Returning to the engine for this short wait lets frames run with the loading state
		// before the blocking AddVoxels call.
		yield return new WaitForSeconds(0.01f);
		bloxRenderer.AddVoxels(pVoxelsToPreview, true);
		_appManager.externalInterface.send("HideLoading");
	}

	public void resetPreview() {
		// Clears the lock set by preview, so the size methods work again.
		_isLocked = false;
		show();
		_appManager.externalInterface.send("ShowLoading");
		StartCoroutine(doResetPreview());
	}
	
	private IEnumerator doResetPreview() {
		yield return new WaitForSeconds(0.01f);
		bloxRenderer.Clear();
		_appManager.externalInterface.send("HideLoading");
	}
	
	/// <summary>
	/// rotate does not check the lock, and it can run while a preview is shown.
	/// </summary>
	public void rotate(Vector3 pDirection) {
		_appManager.externalInterface.send("ShowLoading");
		StartCoroutine(doRotate(pDirection));
	}
	
	private IEnumerator doRotate(Vector3 pDirection) {
		yield return new WaitForSeconds(0.01f);
		// A pDirection other than the four listed below keeps this default, so the voxels turn
		// about world up.
		Vector3 rotationDir = Vector3.up;
		if(pDirection == Vector3.up) {
			rotationDir = GameObjectUtils.LookDirection(Camera.main.gameObject, Vector3.left, false);
		} 
		else if(pDirection == Vector3.left) {
			rotationDir = GameObjectUtils.LookDirection(Camera.main.gameObject, Vector3.down, false);
		}
		else if(pDirection == Vector3.down) {
			rotationDir = GameObjectUtils.LookDirection(Camera.main.gameObject, Vector3.right, false);
		}
		else if(pDirection == Vector3.right) {
			rotationDir = GameObjectUtils.LookDirection(Camera.main.gameObject, Vector3.up, false);
		}
		
		// The voxels are copied into a new dictionary, so clearing the renderer later does not
		// touch this collection. The VoxelData objects are shared and get their Position rewritten
		// in place, while the keys keep the old coordinates.
		Dictionary<Vector3int, VoxelData> voxels = new Dictionary<Vector3int, VoxelData>(bloxRenderer.bloxData.Voxels);
		// Holds each voxel's rotated position relative to the centre, so the second loop can apply
		// it after the dimensions are swapped.
		Dictionary<VoxelData, Vector3> tmpVoxel = new Dictionary<VoxelData, Vector3>();
		foreach(VoxelData voxel in voxels.Values) {
			// Centring on the box: with width 3, x values 0..2 become -1..1; with width 4, x
			// values 0..3 become -1.5..1.5.
			Vector3 centerPos = new Vector3(voxel.Position.x - (width - 1) / 2.0f, voxel.Position.y - (height - 1) / 2.0f, voxel.Position.z - (depth - 1) / 2.0f);
			centerPos = rotateVector(centerPos, rotationDir);
			tmpVoxel.Add(voxel, centerPos);
		}
		// A quarter turn about x swaps height and depth. In the shift, (int) truncates the
		// difference before integer division, so a difference of 3 moves the box by 1, not 1.5.
		if(rotationDir == Vector3.left || rotationDir == Vector3.right) {
			NumberUtils.swap(ref height, ref depth);
			transform.position += new Vector3(0, (int)(depth - height) / 2, (int)(height - depth) / 2);
		}
		else if(rotationDir == Vector3.up || rotationDir == Vector3.down) {
			NumberUtils.swap(ref width, ref depth);
			transform.position += new Vector3((int)(depth - width) / 2, 0, (int)(width - depth) / 2);
		}
		else if(rotationDir == Vector3.forward || rotationDir == Vector3.back) {
			NumberUtils.swap(ref width, ref height);
			transform.position += new Vector3((int)(height - width) / 2, (int)(width - height) / 2, 0);
		}
		foreach(VoxelData voxel in voxels.Values) {
			Vector3 pos;
			tmpVoxel.TryGetValue(voxel, out pos);
			// Adds the new half-sizes back. Example about up with width 2 and depth 4: voxel
			// (1,0,3) becomes (0.5,0,1.5), rotates to (-1.5,0,0.5), and after the swap (width 4,
			// depth 2) ends at (0,0,1).
			voxel.Position = Vector3int.zero + (pos + new Vector3((width - 1) / 2.0f, (height - 1) / 2.0f, (depth - 1) / 2.0f));
		}
		bloxRenderer.Clear();
		bloxRenderer.AddVoxels(voxels, true);
		
		// The dimensions may have been swapped, so the edges, collider and faces are laid out
		// again.
		resetBounds();
		_appManager.externalInterface.send("HideLoading");
	}
	
	public void mirror(Vector3 pDirection) {
		_appManager.externalInterface.send("ShowLoading");
		StartCoroutine(doMirror(pDirection));
	}
	
	private IEnumerator doMirror(Vector3 pDirection) {
		yield return new WaitForSeconds(0.01f);
		Vector3 rotationDir = Vector3.up;
		// Up or down uses the camera-relative axis for up, and left or right uses the one for
		// left. Any other input keeps Vector3.up, which flips y.
		if(pDirection == Vector3.up || pDirection == Vector3.down) {
			rotationDir = GameObjectUtils.LookDirection(Camera.main.gameObject, Vector3.up, false);
		}
		else if(pDirection == Vector3.left || pDirection == Vector3.right) {
			rotationDir = GameObjectUtils.LookDirection(Camera.main.gameObject, Vector3.left, false);
		}
		
		Dictionary<Vector3int, VoxelData> voxels = new Dictionary<Vector3int, VoxelData>(bloxRenderer.bloxData.Voxels);
		foreach(VoxelData voxel in voxels.Values) {
			// Flips within the box without changing its size: with width 4, x=0 becomes 3 and x=3
			// becomes 0. The size stays the same, so no resetBounds call is needed.
			if(rotationDir == Vector3.left || rotationDir == Vector3.right) {
				voxel.Position = new Vector3int((int)(width - voxel.Position.x - 1), voxel.Position.y, voxel.Position.z);
			}
			if(rotationDir == Vector3.up || rotationDir == Vector3.down) {
				voxel.Position = new Vector3int(voxel.Position.x, (int)(height - voxel.Position.y - 1), voxel.Position.z);
			}
			if(rotationDir == Vector3.forward || rotationDir == Vector3.back) {
				voxel.Position = new Vector3int(voxel.Position.x, voxel.Position.y, (int)(depth - voxel.Position.z - 1));
			}
		}
		bloxRenderer.Clear();
		bloxRenderer.AddVoxels(voxels, true);
		_appManager.externalInterface.send("HideLoading");
	}
	
	/// <summary>
	/// Gives a quarter turn about an axis-aligned pAxis. For example, up maps (1,0,0) to (0,0,1).
	/// Any other axis returns Vector3.zero.
	/// </summary>
	private Vector3 rotateVector(Vector3 pVector, Vector3 pAxis) {
		if(pAxis == Vector3.up) {
			return new Vector3(-pVector.z, pVector.y, pVector.x);
		}
		else if(pAxis == Vector3.down) {
			return new Vector3(pVector.z, pVector.y, -pVector.x);
		}
		else if(pAxis == Vector3.forward) {
			return new Vector3(pVector.y, -pVector.x, pVector.z);
		}
		else if(pAxis == Vector3.back) {
			return new Vector3(-pVector.y, pVector.x, pVector.z);
		}
		else if(pAxis == Vector3.left) {
			return new Vector3(pVector.x, -pVector.z, pVector.y);
		}
		else if(pAxis == Vector3.right) {
			return new Vector3(pVector.x, pVector.z, -pVector.y);
		}
		return Vector3.zero;
	}
	
	private void rotateVoxel(VoxelData pVoxel, Vector3 pAxis) {
		if(pAxis == Vector3.up) {
			pVoxel.Position = new Vector3int(-pVoxel.Position.z, pVoxel.Position.y, pVoxel.Position.x);
		}
		if(pAxis == Vector3.down) {
			pVoxel.Position = new Vector3int(pVoxel.Position.z, pVoxel.Position.y, -pVoxel.Position.x);
		}
		if(pAxis == Vector3.forward) {
			pVoxel.Position = new Vector3int(pVoxel.Position.y, -pVoxel.Position.x, pVoxel.Position.z);
		}
		if(pAxis == Vector3.back) {
			pVoxel.Position = new Vector3int(-pVoxel.Position.y, pVoxel.Position.x, pVoxel.Position.z);
		}
		if(pAxis == Vector3.left) {
			pVoxel.Position = new Vector3int(pVoxel.Position.x, -pVoxel.Position.z, pVoxel.Position.y);
		}
		if(pAxis == Vector3.right) {
			pVoxel.Position = new Vector3int(pVoxel.Position.x, pVoxel.Position.z, -pVoxel.Position.y);
		}
	}
	
	/** CURSOR METHODS
	 * 
	 * 
	 */
	public Vector3int getPosition() {
		// Mathf.RoundToInt rounds halves to the even integer, so x=2.5 gives 2 and x=3.5 gives 4.
		return new Vector3int(Mathf.RoundToInt(transform.position.x), Mathf.RoundToInt(transform.position.y), Mathf.RoundToInt(transform.position.z));
	}
	
	public Vector3int getSize() {
		// The sizes are truncated toward zero when cast to int.
		return new Vector3int((int)width, (int)height, (int)depth);
	}
	
	public void moveToPosition(Vector3 pPosition) {
		// Neither move method rounds the position or checks the lock.
		transform.position = pPosition;
	}
	
	public void moveInDirection(Vector3 pStep) {
		transform.position += pStep;
	}
	
	public void moveInDirectionBy(Direction pDirection, int pStep) {
		switch(pDirection) {
			case Cursor.Direction.x:
				transform.position = new Vector3(transform.position.x + pStep, transform.position.y, transform.position.z);
				break;
			case Cursor.Direction.y:
				transform.position = new Vector3(transform.position.x, transform.position.y + pStep, transform.position.z);
				break;
			case Cursor.Direction.z:
				transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z + pStep);
				break;
		}
	}
	
	public void changeToSize(Vector3 pSize) {
		// Unlike changeSizeBy, this does not check that the values are positive.
		if(!_isLocked) {
			width = pSize.x;
			height = pSize.y;
			depth = pSize.z;
			resetBounds();
		}
	}
	
	public void changeSize(Vector3 pStep) {
		if(!_isLocked) {
			// Only exact axis directions match, and a diagonal step does nothing. The length is
			// truncated: a step of (0,0,-2.7) calls changeSizeBy(z, -2).
			if(pStep.normalized == Vector3.left) {
				changeSizeBy(Cursor.Direction.x, -(int)pStep.magnitude);
			}
			if(pStep.normalized == Vector3.right) {
				changeSizeBy(Cursor.Direction.x, (int)pStep.magnitude);
			}
			if(pStep.normalized == Vector3.down) {
				changeSizeBy(Cursor.Direction.y, -(int)pStep.magnitude);
			}
			if(pStep.normalized == Vector3.up) {
				changeSizeBy(Cursor.Direction.y, (int)pStep.magnitude);
			}
			if(pStep.normalized == Vector3.back) {
				changeSizeBy(Cursor.Direction.z, -(int)pStep.magnitude);
			}
			if(pStep.normalized == Vector3.forward) {
				changeSizeBy(Cursor.Direction.z, (int)pStep.magnitude);
			}
		}
	}
	
	public void changeSizeBy(Direction pDirection, int pStep) {
		if(!_isLocked) {
			switch(pDirection) {
				case Cursor.Direction.x:
					// A step that would not leave the size positive is dropped entirely, not
					// clamped: width 3 with step -5 stays 3.
					if(width + pStep > 0) {
						width += pStep;
					}
					break;
				case Cursor.Direction.y:
					if(height + pStep > 0) {
						height += pStep;
					}
					break;
				case Cursor.Direction.z:
					if(depth + pStep > 0) {
						depth += pStep;
					}
					break;
			}
			// The layout runs even when the step was rejected.
			resetBounds();
		}
	}
	
	public void setSize(int pSize) {
		if(!_isLocked) {
			// There is no positivity check here; a size of 0 or less is stored as given.
			width = height = depth = pSize;
			resetBounds();
		}
	}
	
	// PRIVATE METHODS ---------------------------------
	private void createBounds() {
		// These start positions are replaced at once by resetBounds. The rotations remain, though,
		// and set each bar's axis: none gives a bar along x, 90° about z gives a bar along y, and
		// 90° about y gives a bar along z.
		boundFT = createBound(transform.position + new Vector3(0, 0.5f, -0.5f), Quaternion.Euler(new Vector3(0.0f, 0.0f, 0.0f)));
		boundFT.name = "FT";
		boundFR = createBound(transform.position + new Vector3(0.5f, 0, -0.5f), Quaternion.Euler(new Vector3(0.0f, 0.0f, 90.0f)));
		boundFR.name = "FR";
		boundFB = createBound(transform.position + new Vector3(0, -0.5f, -0.5f), Quaternion.Euler(new Vector3(0.0f, 0.0f, 0.0f)));
		boundFB.name = "FB";
		boundFL = createBound(transform.position + new Vector3(-0.5f, 0, -0.5f), Quaternion.Euler(new Vector3(0.0f, 0.0f, 90.0f)));
		boundFL.name = "FL";
		
		boundBT = createBound(transform.position + new Vector3(0, 0.5f, 0.5f), Quaternion.Euler(new Vector3(0.0f, 0.0f, 0.0f)));
		boundBT.name = "BT";
		boundBR = createBound(transform.position + new Vector3(0.5f, 0, 0.5f), Quaternion.Euler(new Vector3(0.0f, 0.0f, 90.0f)));
		boundBR.name = "BR";
		boundBB = createBound(transform.position + new Vector3(0, -0.5f, 0.5f), Quaternion.Euler(new Vector3(0.0f, 0.0f, 0.0f)));
		boundBB.name = "BB";
		boundBL = createBound(transform.position + new Vector3(-0.5f, 0, 0.5f), Quaternion.Euler(new Vector3(0.0f, 0.0f, 90.0f)));
		boundBL.name = "BL";
		
		boundLT = createBound(transform.position + new Vector3(-0.5f, 0.5f, 0), Quaternion.Euler(new Vector3(0.0f, 90.0f, 0.0f)));
		boundLT.name = "LT";
		boundLB = createBound(transform.position + new Vector3(-0.5f, -0.5f, 0), Quaternion.Euler(new Vector3(0.0f, 90.0f, 0.0f)));
		boundLB.name = "LB";
		boundRT = createBound(transform.position + new Vector3(0.5f, 0.5f, 0), Quaternion.Euler(new Vector3(0.0f, 90.0f, 0.0f)));
		boundRT.name = "RT";
		boundRB = createBound(transform.position + new Vector3(0.5f, -0.5f, 0), Quaternion.Euler(new Vector3(0.0f, 90.0f, 0.0f)));
		boundRB.name = "RB";
	}
	
	private GameObject createBound(Vector3 pPosition, Quaternion pRotation) {
		// The bar is placed in world space first and then parented, so it keeps that world
		// placement under the cursor.
		GameObject boundTmp = Instantiate(cursorBound, pPosition, pRotation) as GameObject;
		boundTmp.transform.parent = transform;
		boundTmp.renderer.castShadows = false;
		return boundTmp;
	}
	
	private void resetBounds() {
		// Cells have their centres at integer local coordinates, so the box spans -0.5 to
		// width-0.5. For example, width 3 puts this bar's centre at 1 with length 3.
		boundFT.transform.localPosition = new Vector3(width / 2 - 0.5f, height - 0.5f, - 0.5f);
		boundFT.transform.localScale = new Vector3(width, 0.05f, 0.05f);
		boundFR.transform.localPosition = new Vector3(width - 0.5f, (height - 1)/ 2, - 0.5f);
		boundFR.transform.localScale = new Vector3(height, 0.05f, 0.05f);
		boundFB.transform.localPosition = new Vector3(width / 2 - 0.5f, - 0.5f, - 0.5f);
		boundFB.transform.localScale = new Vector3(width, 0.05f, 0.05f);
		boundFL.transform.localPosition = new Vector3(- 0.5f, (height - 1)/ 2, - 0.5f);
		boundFL.transform.localScale = new Vector3(height, 0.05f, 0.05f);
		
		boundBT.transform.localPosition = new Vector3(width / 2 - 0.5f, height - 0.5f, depth - 0.5f);
		boundBT.transform.localScale = new Vector3(width, 0.05f, 0.05f);
		boundBR.transform.localPosition = new Vector3(width - 0.5f, (height - 1)/ 2, depth - 0.5f);
		boundBR.transform.localScale = new Vector3(height, 0.05f, 0.05f);
		boundBB.transform.localPosition = new Vector3(width / 2 - 0.5f, - 0.5f, depth - 0.5f);
		boundBB.transform.localScale = new Vector3(width, 0.05f, 0.05f);
		boundBL.transform.localPosition = new Vector3(- 0.5f, (height - 1)/ 2, depth - 0.5f);
		boundBL.transform.localScale = new Vector3(height, 0.05f, 0.05f);
	
		boundLT.transform.localPosition = new Vector3(- 0.5f, height - 0.5f, (depth - 1) / 2);
		boundLT.transform.localScale = new Vector3(depth, 0.05f, 0.05f);
		boundLB.transform.localPosition = new Vector3(- 0.5f, - 0.5f, (depth - 1) / 2);
		boundLB.transform.localScale = new Vector3(depth, 0.05f, 0.05f);
		boundRT.transform.localPosition = new Vector3(width - 0.5f, height - 0.5f, (depth - 1) / 2);
		boundRT.transform.localScale = new Vector3(depth, 0.05f, 0.05f);
		boundRB.transform.localPosition = new Vector3(width - 0.5f, - 0.5f, (depth - 1) / 2);
		boundRB.transform.localScale = new Vector3(depth, 0.05f, 0.05f);
		
		// A BoxCollider must be on the same GameObject, or the next line fails.
		BoxCollider collider = GetComponent(typeof(BoxCollider)) as BoxCollider;
		collider.size = new Vector3(width, height, depth);
		// Centres the collider on the same cell span as the edges: width 3 gives centre x 1 and
		// size 3.
		collider.center= new Vector3((width - 1)/2, (height - 1)/2, (depth - 1)/2);
		
		// Each face is scaled by a tenth of the box size, so it covers its box side only if its
		// mesh spans ten local units in x and z. Faces are offset from the collider centre by half
		// the box size; selectionBack sits at the low-z plane.
		selectionBack.transform.localScale = new Vector3(width, 1, height) / 10;
		selectionBack.transform.localPosition = collider.center - new Vector3(0, 0, depth/2);
		selectionBottom.transform.localScale= new Vector3(width, 1, depth) / 10;
		selectionBottom.transform.localPosition= collider.center - new Vector3(0, height/2, 0);
		selectionFront.transform.localScale= new Vector3(width, 1, height) / 10;
		selectionFront.transform.localPosition= collider.center + new Vector3(0, 0, depth/2);
		selectionLeft.transform.localScale= new Vector3(height, 1, depth) / 10;
		selectionLeft.transform.localPosition= collider.center - new Vector3(width/2, 0, 0);
		selectionRight.transform.localScale= new Vector3(height, 1, depth) / 10;
		selectionRight.transform.localPosition= collider.center + new Vector3(width/2, 0, 0);
		selectionTop.transform.localScale= new Vector3(width, 1, depth) / 10;
		selectionTop.transform.localPosition= collider.center + new Vector3(0, height/2, 0);
	}
}
