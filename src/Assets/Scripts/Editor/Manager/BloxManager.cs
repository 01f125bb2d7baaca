using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Brilafen;

	
//used to manage a blox, create, loadBlox in editor and in the pads.
public class BloxManager : MonoBehaviour
{
	//test
	public bool autorotate;

	public BloxRenderer bloxRendererPrefab;
	public GameObject bloxContainer;	
	public BloxRenderer bloxRenderer;
	
	//copy
	private Dictionary<Vector3int, VoxelData> _copyBuffer = null;
	//the original position where the copy started
	private Vector3int _copyPosition;
	
	//saving context for the triggerUndo/Redo
	private Stack<EditorAction> _undos = null;
	private Stack<EditorAction> _redos = null;
	
	protected LBAppManager appManager;
	
	private bool _isCopyComplete = false;
	
	public BloxLoaded bloxLoadedDelegate;
	
	/// <summary>
	/// Runs before any editing call is valid: the copy buffer and both undo/redo stacks are created
	/// only here, and the editing methods use them without null checks.
	/// </summary>
	public virtual void Start(){
		appManager = FindObjectOfType(typeof(LBAppManager)) as LBAppManager;

		_copyBuffer = new Dictionary<Vector3int, VoxelData>();
		_undos = new Stack<EditorAction>();
		_redos = new Stack<EditorAction>();
	}
	
	//frame by frame test, allows the blox to auto rotate
	public void Update(){
		if( autorotate ){
			// Spins about the Y axis at 40 degrees per second, independent of frame rate.
			transform.Rotate(new Vector3(0, -40, 0) * Time.deltaTime);
		}
	} 

	//to init a blox with a given data
	public void initBlox(string data)
	{
		BloxData parsedData = new BloxData(BloxDataParser.parseJSON(data));

		Dbg.Log("Number of cubes : " + parsedData.Voxels.Count);
		
		createBloxRenderer(parsedData);		
		// Set after createBloxRenderer because that call replaces bloxRenderer with a new
		// instance; set earlier, it would land on the destroyed one.
		bloxRenderer.Delegate = onBloxLoaded;
	}
	//to do after the blox is loaded
	public virtual void onBloxLoaded (){
		if( bloxLoadedDelegate != null){
			bloxLoadedDelegate();
		}
		// Framing margin is 1.1 here; EditorManager centers with 1.4 on first load.
		BloxCamera bloxCamera =  FindObjectOfType(typeof(BloxCamera)) as BloxCamera;
		if( bloxCamera ){
			bloxCamera.centerBlox(false, Camera.main.pixelWidth, Camera.main.pixelHeight, 1.1f);
		}

		//test
		if( appManager ){
			appManager.externalInterface.send("BloxLoaded");
		}
	}

	//create renderer	
	public void createBloxRenderer(BloxData pBloxData)
	{
		//can't use virtual function of blox renderer here (Destroy)
		//, so we got to look for it, shoudl be removed to be more efficient
		BloxRenderer[] renderers = FindObjectsOfType(typeof(BloxRenderer)) as BloxRenderer[];
		// Only renderers parented directly to bloxContainer are destroyed. DestroyImmediate
		// removes them before the new instance is parented there, so at most one remains.
		foreach(BloxRenderer renderer in renderers){
			if( renderer.transform.parent == bloxContainer.transform){
				BloxRenderer.DestroyImmediate(renderer.gameObject);
			}
		}
				
		bloxRenderer = Object.Instantiate(bloxRendererPrefab, Vector3.zero, Quaternion.identity) as BloxRenderer;
		bloxRenderer.gameObject.layer = LayerMask.NameToLayer("blox");
		bloxRenderer.bloxData = pBloxData;
		bloxRenderer.transform.parent = bloxContainer.transform;
	}
	
	//destroy context
	public void OnDestroy()
	{
		_copyBuffer = null;
		_undos = null;
		_redos = null;		
	}
	
	//return the boundbox of the blox, not really efficient but should work without optimization
	public Bounds getBoundBox()
	{
		bool boundSet = false;
		Bounds bounds = new Bounds();
		
		// Measures the first BloxManager in the scene, not necessarily this one.
		BloxManager bloxmanager = FindObjectOfType(typeof(BloxManager)) as BloxManager;
		Renderer renderer = null;
		//for all mesh components		
		foreach (Component child in bloxmanager.bloxRenderer.GetComponentsInChildren(typeof(Renderer))){
	
			renderer = (Renderer)child;
			
			// Renderers with zero extents are skipped so they cannot pull the box toward their
			// position. If all are skipped, the default Bounds (zero center, zero size) is
			// returned.
			if(renderer.bounds.extents != Vector3.zero)
			{
				//set opt
				if(!boundSet){
					boundSet = true;
					bounds = renderer.bounds;
				}else{
					bounds.Encapsulate(renderer.bounds);
				}			
			}			
		}
		return bounds;
	}
	//return the center of the boundbox
	public Vector3 getCenter()
	{
		Bounds bounds = getBoundBox();
		return bounds.center;
	}

	//add a voxel to the bloxRenderer, save undo, send event
	public bool AddVoxel(Vector3int pPosition, VoxelStyle pStyle, bool pSaveUndo = true, bool saveInCurrentAction = false)
	{
		//check if voxel already exist at the same position and with the same style
		VoxelData voxelData = getVoxel(pPosition);
		//if no voxel, instatiate one, still empty
		voxelData = voxelData == null ? new VoxelData(pPosition) : voxelData;
		// No-op when the cell already holds an equal style: nothing is pushed to undo and no save
		// event is sent.
		if(voxelData.VoxelStyle == null || voxelData.VoxelStyle.isEqualTo(pStyle) == false)
		{		
			//save context for undo
			if(pSaveUndo)
			{
				if(saveInCurrentAction){
					// Requires a non-empty undo stack, because Peek throws on an empty one. Only
					// the first state seen for a position is kept, so the top action restores the
					// cell as it was before the whole stroke.
					if(!_undos.Peek().Voxels.ContainsKey(voxelData.Position)){
						_undos.Peek().Voxels.Add(voxelData.Position, voxelData);
					}			
				}else{
					Dictionary<Vector3int, VoxelData> voxels = new Dictionary<Vector3int, VoxelData>();
					voxels.Add(voxelData.Position, voxelData);
					saveUndo(getAction(voxels), false);
				}
			}			
			bloxRenderer.AddVoxel(pPosition, pStyle);						
			appManager.externalInterface.send("needToSave");	
			return true;
		}		
		return false;
	}	

	//remove the voxel in the bloxRenderer, save undo, send event
	public bool RemoveVoxel(Vector3int pPosition, bool pSaveUndo = true, bool saveInCurrentAction = false)
	{
		VoxelData voxelData = getVoxel(pPosition);
		if(voxelData != null)
		{
			//save context for undo
			if(pSaveUndo)
			{
				if(saveInCurrentAction){
					// Requires a non-empty undo stack, and the position must not already be in the
					// top action, since Dictionary.Add throws on a duplicate key.
					_undos.Peek().Voxels.Add(voxelData.Position, voxelData);		
				}else{
					Dictionary<Vector3int, VoxelData> voxels = new Dictionary<Vector3int, VoxelData>();
					voxels.Add(voxelData.Position, voxelData);
					saveUndo(getAction(voxels), false);
				}
			}
			
			//send event		
			if(appManager){
				appManager.externalInterface.send("needToSave");
			}
			
			//remove voxel
			bloxRenderer.RemoveVoxel(pPosition);
			
			return true;
		}		
		return false;
	}
	
	//paint the voxel if it already exist, add if it doesn't, send event
	public void brush(Vector3int pPosition, VoxelStyle pNewStyle, bool pSaveUndo = true, bool saveInCurrentAction = false)
	{		 
		VoxelData voxelData = getVoxel(pPosition);
		//if no voxel, instatiate one, still empty
		voxelData = voxelData == null ? new VoxelData(pPosition) : voxelData.Clone() as VoxelData;
		bool isNewStyle = voxelData.VoxelStyle == null || !voxelData.VoxelStyle.isEqualTo(pNewStyle);

		//save context for undo
		if(pSaveUndo && isNewStyle)
		{
			//only if the new style is different
			if(saveInCurrentAction){
				if(!_undos.Peek().Voxels.ContainsKey(voxelData.Position)){
					_undos.Peek().Voxels.Add(pPosition, voxelData);		
				}
			}else{
				Dictionary<Vector3int, VoxelData> voxels = new Dictionary<Vector3int, VoxelData>();
				voxels.Add(pPosition, voxelData);
				saveUndo(getAction(voxels), false);
			}
		}else if(pSaveUndo && !saveInCurrentAction){
			saveUndo(getAction(new Dictionary<Vector3int, VoxelData>()), false);	
		}
		// A false return means no voxel exists at that cell, so it is added instead.
		if(isNewStyle && !bloxRenderer.replaceVoxelStyle(pPosition, pNewStyle)){
			bloxRenderer.AddVoxel(pPosition, pNewStyle);
		}

		//send event
		appManager.externalInterface.send("needToSave");
	}
	//paint several voxels at once
	public void paint(Vector3int pPosition, VoxelStyle pNewStyle, bool pSaveUndo = true)
	{		 
		StartCoroutine(doPaint(pPosition, pNewStyle, pSaveUndo)); 
	}	
	public IEnumerator doPaint(Vector3int pPosition, VoxelStyle pNewStyle, bool pSaveUndo = true)
	{
		// Defers the work by at least 0.01 s. The public caller returns immediately, and the same
		// wait is used by every coroutine below.
		yield return new WaitForSeconds(0.01f);
		
		VoxelData target = getVoxel(pPosition); 
		target = target == null ? new VoxelData(pPosition) : target;
		// isTreated marks visited cells for the 6-neighbour flood fill below. Only cells with a
		// style equal to the target's are collected, each exactly once.
		target.isTreated = true;

		//keep the voxels that where painted
		Dictionary<Vector3int, VoxelData> newData = new Dictionary<Vector3int, VoxelData>();		
		newData.Add(target.Position, target);

		Queue<VoxelData> queue = new Queue<VoxelData>();
		queue.Enqueue(target);
		while(queue.Count > 0){
			VoxelData voxel = queue.Dequeue();                              
			VoxelData voxelUp = getVoxel(voxel.Position + Vector3.up);
			VoxelData voxelDown = getVoxel(voxel.Position + Vector3.down);
			VoxelData voxelForward = getVoxel(voxel.Position + Vector3.forward);
			VoxelData voxelBack = getVoxel(voxel.Position + Vector3.back);
			VoxelData voxelLeft = getVoxel(voxel.Position + Vector3.left);
			VoxelData voxelRight = getVoxel(voxel.Position + Vector3.right);

			//check perimiter, if the style is the same, do the work
			if(voxelUp != null && voxelUp.isTreated == false && voxelUp.VoxelStyle.isEqualTo(target.VoxelStyle) ){
				voxelUp.isTreated = true;
				newData.Add(voxelUp.Position, voxelUp);
				queue.Enqueue(voxelUp);
			} 
			if(voxelDown != null && voxelDown.isTreated == false && voxelDown.VoxelStyle.isEqualTo(target.VoxelStyle) ){
				voxelDown.isTreated = true;
				newData.Add(voxelDown.Position, voxelDown);
				queue.Enqueue(voxelDown);
			} 
			if(voxelForward != null && voxelForward.isTreated == false && voxelForward.VoxelStyle.isEqualTo(target.VoxelStyle) ){
				voxelForward.isTreated = true;
				newData.Add(voxelForward.Position, voxelForward);
				queue.Enqueue(voxelForward);
			} 
			if(voxelBack != null && voxelBack.isTreated == false && voxelBack.VoxelStyle.isEqualTo(target.VoxelStyle) ){
				voxelBack.isTreated = true;
				newData.Add(voxelBack.Position, voxelBack);
				queue.Enqueue(voxelBack);
			} 
			if(voxelLeft != null && voxelLeft.isTreated == false && voxelLeft.VoxelStyle.isEqualTo(target.VoxelStyle) ){
				voxelLeft.isTreated = true;
				newData.Add(voxelLeft.Position, voxelLeft);
				queue.Enqueue(voxelLeft);
			} 
			if(voxelRight != null && voxelRight.isTreated == false && voxelRight.VoxelStyle.isEqualTo(target.VoxelStyle) ){
				voxelRight.isTreated = true;
				newData.Add(voxelRight.Position, voxelRight);
				queue.Enqueue(voxelRight);
			} 
		}
		
		//save context for undo
		if(pSaveUndo)
		{

			// The snapshot is taken before the loop below overwrites styles on these same voxel
			// objects; taken after, undo would record the new style.
			Dictionary<Vector3int, VoxelData> currentVoxels = getCurrentVoxels (newData);
			
			saveUndo(getAction(currentVoxels.CloneWithVector3Key(), EditorAction.ActionType.PAINT), false);
		}
		
		foreach(VoxelData voxel in newData.Values){
			// Cleared so that later fills do not treat these cells as already visited.
			voxel.isTreated = false;
			voxel.VoxelStyle = pNewStyle;
		}  		
		
		bloxRenderer.AddVoxels(newData, false);
		
		//send event
		appManager.externalInterface.send("needToSave");
		appManager.externalInterface.send("HideLoading");
	}

	public void Cut(Vector3int pPosition, Vector3int pSize)
	{
		appManager.externalInterface.send("ShowLoading");

		// Stays false until the coroutine has run doCopy; callers can poll IsCopyComplete.
		_isCopyComplete = false;  
		StartCoroutine(triggerCut(pPosition, pSize));
	}	
	public IEnumerator triggerCut(Vector3int pPosition, Vector3int pSize)
	{
		yield return new WaitForSeconds(0.01f);
		doCut(pPosition, pSize);	
		appManager.externalInterface.send("needToSave");
		appManager.externalInterface.send("HideLoading");
	}
	private void doCut(Vector3int pPosition, Vector3int pSize)
	{
		doCopy(pPosition, pSize);
		
		//save context for undo, we just need to take the blox position as all copied cubes have been removed	
		Dictionary<Vector3int, VoxelData> newDate = new Dictionary<Vector3int, VoxelData>();		
		
		// Buffer positions are relative to _copyPosition, so adding it back gives absolute cells.
		// For example, a copy started at (2,0,1) stores (3,1,1) as (1,1,0), which maps back to
		// (3,1,1).
		foreach(VoxelData voxel in _copyBuffer.Values){
			newDate.Add(voxel.Position + _copyPosition, new VoxelData(voxel.Position + _copyPosition, voxel.VoxelStyle));
		}
		
		// The undo holds the removed voxels with their styles, so undoing a cut puts them back.
		// This push also clears the redo stack.
		saveUndo(getAction(newDate));
		
		bloxRenderer.RemoveVoxels(newDate);
	}
	
	public void Copy(Vector3int pPosition, Vector3int pSize)
	{
		appManager.externalInterface.send("ShowLoading");
		
		_isCopyComplete = false; 
		StartCoroutine(triggerCopy(pPosition, pSize));
	}	
	private IEnumerator triggerCopy(Vector3int pPosition, Vector3int pSize)
	{
		yield return new WaitForSeconds(0.01f);
		doCopy(pPosition, pSize);	
		appManager.externalInterface.send("needToSave");
		appManager.externalInterface.send("HideLoading");
	}	
	private void doCopy(Vector3int pPosition, Vector3int pSize)
	{
		_copyBuffer.Clear();
		_copyPosition = pPosition;
		
		// Visits pPosition up to pPosition + pSize - 1 on each axis. For example, a size of
		// (2,1,1) checks two cells; a zero or negative size copies nothing and leaves an empty
		// buffer.
		for(int i = 0; i < pSize.x; ++i){
			for(int j = 0; j < pSize.y; ++j){
				for(int k = 0; k < pSize.z; ++k){	
					Vector3int position = pPosition + new Vector3int(i, j, k);
					
					//look in the data
					VoxelData voxelData;
					bloxRenderer.bloxData.Voxels.TryGetValue(position, out voxelData);
					
					//copy if it exist
					if(voxelData != null){
						// Cloned before shifting, so making the position relative does not move
						// the renderer's voxel.
						voxelData = voxelData.Clone() as VoxelData;
						voxelData.Position -= pPosition;
						_copyBuffer.Add(voxelData.Position, voxelData);
					}
				}				
			}
		}
		_isCopyComplete = true;		//just in case if the copy is delayed
	}
	
	//filled the space specified with copy data, if no copy, keep previous
	public void Paste(Vector3int pPosition, EditorAction.ActionType pActionType = EditorAction.ActionType.NORMAL, Dictionary<Vector3int, VoxelData> pData = null)
	{
		appManager.externalInterface.send("ShowLoading");
		StartCoroutine(doPaste(pPosition, pActionType, pData));
	}
	private IEnumerator doPaste(Vector3int pPosition, EditorAction.ActionType pActionType, Dictionary<Vector3int, VoxelData> pData = null)
	{
		yield return new WaitForSeconds(0.01f);
		
		Dictionary<Vector3int, VoxelData> newData; 
		if ( pData == null){
			// Cloned so the buffer keeps relative positions and can be pasted again. A dictionary
			// passed as pData is shifted in place instead.
			newData = _copyBuffer.CloneWithVector3Key();
		}else{ 
			newData = pData;
		}
		
		//calculate position 
		foreach(VoxelData voxelData in newData.Values){
			voxelData.Position += pPosition;
		}
		
		//save context for undo
		Dictionary<Vector3int, VoxelData> currentVoxels = getCurrentVoxels (newData);
		saveUndo(getAction(currentVoxels, pActionType), false);
		bloxRenderer.AddVoxels(newData, true);
		
		appManager.externalInterface.send("needToSave");
		appManager.externalInterface.send("HideLoading");
	}
	
	//to trigger a progressive undo
	public void Undo()
	{
		appManager.externalInterface.send("ShowLoading");
		StartCoroutine(doUndo());
	}
	private IEnumerator doUndo()
	{
		yield return new WaitForSeconds(0.01f);
		
		if(_undos.Count > 0)
		{
			//keep action that was pop
			EditorAction action = _undos.Pop();
			
			// Redo receives the current state of the affected cells, captured before they are
			// restored.
			saveRedo(getAction(getCurrentVoxels(action.Voxels) ,action.Type));
			
			//Remove voxels
			bloxRenderer.RemoveVoxels(action.Voxels);
			
			if (action.Type == EditorAction.ActionType.PAINT)
			{
				bloxRenderer.AddVoxels(action.Voxels, false);
			}
			else
			{
				bloxRenderer.AddVoxels(action.Voxels);
			}
			
			// ROTATE and MIRROR are stored as two consecutive actions, so one undo starts a second
			// pass through Undo. That pass sends its own ShowLoading.
			if (action.Type == EditorAction.ActionType.ROTATE || action.Type == EditorAction.ActionType.MIRROR){
				//auto played because the rotate always results in two actions
				Undo();
			}
		}
		
		appManager.externalInterface.send("needToSave");
		appManager.externalInterface.send("HideLoading");
	}

	//redo similare to Undo
	public void Redo()
	{
		appManager.externalInterface.send("ShowLoading");
		StartCoroutine(doRedo());
	}	
	private IEnumerator doRedo()
	{
		yield return new WaitForSeconds(0.01f);

		if(_redos.Count > 0)
		{
			//keep action that was pop
			EditorAction action = _redos.Pop();

			EditorAction redoUndoAction = getAction(getCurrentVoxels(action.Voxels), action.Type);
			// fromRedo keeps the remaining redo stack intact; a normal save would clear it.
			saveUndo(redoUndoAction, true);
			
			//Remove voxels
			bloxRenderer.RemoveVoxels(action.Voxels);
			
			if (action.Type == EditorAction.ActionType.PAINT)
			{
				bloxRenderer.AddVoxels(action.Voxels, false);
			}
			else
			{
				bloxRenderer.AddVoxels(action.Voxels);
			}

			//can't do it with only one redo call, the load save relative position containing old data that we want to use now
			if (_redos.Count > 0 ){
				EditorAction prevAction = _redos.Peek();
				if( prevAction.Type == EditorAction.ActionType.ROTATE || prevAction.Type == EditorAction.ActionType.MIRROR){
					Redo();
				}
			}
		}
		
		appManager.externalInterface.send("needToSave");
		appManager.externalInterface.send("HideLoading");
	}

	private void saveUndo(EditorAction pAction, bool fromRedo = false)
	{	
		// Any new edit invalidates the redo history.
		if( !fromRedo)  _redos.Clear();
		_undos.Push(pAction);
	}
	private void saveRedo(EditorAction pAction)
	{		
		_redos.Push(pAction);
	}

	public void divide()
	{
		appManager.externalInterface.send("ShowLoading");
		StartCoroutine(doDivide());
	}
	
	private IEnumerator doDivide()
	{
		yield return new WaitForSeconds(0.01f);
		
		// Each voxel becomes eight, so the limit caps the result below 400000 voxels. Above it,
		// only the loading indicator is hidden.
		if(bloxRenderer.bloxData.Voxels.Count < 50000){ // to not break our phones..
			Dictionary<Vector3int, VoxelData> newData = new Dictionary<Vector3int, VoxelData>();		

			//for all voxels, split each one in eight
			foreach (VoxelData voxel in bloxRenderer.bloxData.Voxels.Values){

				// A voxel at (x,y,z) becomes the 2x2x2 block from (2x,2y,2z) to (2x+1,2y+1,2z+1).
				// For example, (1,0,2) covers x 2-3, y 0-1, z 4-5. Blocks from distinct voxels
				// never overlap, so Add never sees a duplicate.
				Vector3int pos1 = new Vector3int(voxel.Position.x*2 ,voxel.Position.y*2, voxel.Position.z*2);
				Vector3int pos2 = new Vector3int(voxel.Position.x*2 +1,voxel.Position.y*2, voxel.Position.z*2);
				Vector3int pos3 = new Vector3int(voxel.Position.x*2,voxel.Position.y*2+1, voxel.Position.z*2);
				Vector3int pos4 = new Vector3int(voxel.Position.x*2+1,voxel.Position.y*2+1, voxel.Position.z*2);
				
				Vector3int pos5 = new Vector3int(voxel.Position.x*2 ,voxel.Position.y*2, voxel.Position.z*2 + 1);
				Vector3int pos6 = new Vector3int(voxel.Position.x*2 +1,voxel.Position.y*2, voxel.Position.z*2 + 1);
				Vector3int pos7 = new Vector3int(voxel.Position.x*2,voxel.Position.y*2+1, voxel.Position.z*2 + 1);
				Vector3int pos8 = new Vector3int(voxel.Position.x*2+1,voxel.Position.y*2+1, voxel.Position.z*2 +1);
				
				newData.Add(pos1, new VoxelData(pos1, voxel.VoxelStyle));
				newData.Add(pos2, new VoxelData(pos2, voxel.VoxelStyle));
				newData.Add(pos3, new VoxelData(pos3, voxel.VoxelStyle));
				newData.Add(pos4, new VoxelData(pos4, voxel.VoxelStyle));
				
				newData.Add(pos5, new VoxelData(pos5, voxel.VoxelStyle));
				newData.Add(pos6, new VoxelData(pos6, voxel.VoxelStyle));
				newData.Add(pos7, new VoxelData(pos7, voxel.VoxelStyle));
				newData.Add(pos8, new VoxelData(pos8, voxel.VoxelStyle));
			}
			//reset blox renderer
			bloxRenderer.Clear();
			bloxRenderer.AddVoxels(newData, true);
	
			appManager.externalInterface.send("needToSave");
			appManager.externalInterface.send("HideLoading");
		}else{
			appManager.externalInterface.send("HideLoading");
		}
	}	
	
	public VoxelData getVoxel(Vector3int pPosition)
	{
		return bloxRenderer.getVoxel(pPosition);
	}	
	
	private EditorAction getAction(Dictionary<Vector3int, VoxelData> pVoxels, EditorAction.ActionType pActionType = EditorAction.ActionType.NORMAL)
	{
		return new EditorAction(pVoxels, pActionType);
	}	
	//return the voxels currently at the given positions, empty ones where there is none
	protected Dictionary<Vector3int, VoxelData> getCurrentVoxels(Dictionary<Vector3int, VoxelData> pVoxels)
	{
		// Keyed by position. Two input voxels sharing a position make Add throw.
		Dictionary<Vector3int, VoxelData> newVoxelsData = new Dictionary<Vector3int, VoxelData>();
		
		foreach (VoxelData voxelData in pVoxels.Values){	
			VoxelData voxel = getVoxel(voxelData.Position);
			voxel = voxel == null ? new VoxelData(voxelData.Position) : voxel;
			newVoxelsData.Add(voxel.Position, voxel);
		}	
		
		return newVoxelsData;
	}
	
	public Dictionary<Vector3int, VoxelData> CopyBuffer
	{
		// Replaces the buffer object; the next doCopy clears whatever was set here.
		set{ _copyBuffer = value; }
		get{ return _copyBuffer; }
	}
	
	public bool IsCopyComplete
	{
		get{ return _isCopyComplete; }
	}
}
