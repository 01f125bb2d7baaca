/*
 * Turns string commands from the host into actions on the Unity scene: viewport and camera setup,
 * scene loads, screenshot and OBJ export to files, model transform changes, editor tools and
 * selection edits, and avatar settings. ExternalInterfaceDelegate tests every command with its own
 * independent if, by exact match or by prefix. Arguments follow a '-' or a '?' and are separated
 * by '&' or '-'. Components are looked up with FindObjectOfType on each message, except the app
 * manager and model, which Start caches. Replies go back through
 * appManager.externalInterface.send, and the Move coroutine wraps selection cuts in ShowLoading
 * and HideLoading messages.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using Brilafen.Editor;
 
public class ProjectEIDelegate : EIDelegate {
 
	/// <summary>
	/// Set in Start and used by every handler that replies to the host; a message handled before
	/// Start has run finds these still null.
	/// </summary>
	LBAppManager appManager;
	/// <summary>
	/// Cached model that the avatar handlers write into; SetEditorSensitivity looks up its own
	/// local model instead.
	/// </summary>
	LBModel model;
    /// <summary>
    /// Starts true, so every incoming message is logged until a "setVerbose-" command turns logging
    /// off.
    /// </summary>
    private bool _verbose = true;
	
	public ProjectEIDelegate() {
	}
	
	void Start() {
		// Looked up once, so the later reply calls do not repeat the scene search.
		appManager = FindObjectOfType(typeof(LBAppManager)) as LBAppManager;
		model = FindObjectOfType(typeof(LBModel)) as LBModel;
	}
	
	//pMessage nunca nula
	public override void ExternalInterfaceDelegate(string pMessage) {
        // Logging runs before dispatch, so even unrecognised commands show up in the log.
        if (_verbose)
        {
            Dbg.Log("MESSAGE : " + pMessage);
        }
		// Format "SetViewPort-<width>-<height>". The camera rect is normalised and anchored at the
		// top-left corner; with a 1920-wide screen, a width of 480 gives w = 2*480/1920 = 0.5.
		if(pMessage.StartsWith("SetViewPort-")){
			string [] commandSplit = pMessage.Split(new char[]{'-'});
			float w = 2f * float.Parse(commandSplit[1])/Screen.currentResolution.width;
			float h = 2f * float.Parse(commandSplit[2])/Screen.currentResolution.height;
			Camera.main.rect = new Rect (0f,1-h,w,h);
		}
		
		// None of these ifs is an else-if, so every test runs for every message. The prefixes
		// still do not overlap: "setAvatarFeature-" needs a '-' right after "Feature", so it does
		// not match "setAvatarFeatures-" or "setAvatarFeatureColors-".
		if(pMessage == "debug"){
			Dbg.Log(Screen.orientation);
		}
        if (pMessage.StartsWith("setVerbose-"))
        {
            // Substring(11) skips "setVerbose-". Only the exact text "true" enables logging; any
            // other value, including "True", disables it.
            _verbose = pMessage.Substring(11) == "true";
        }
		if(pMessage == "LoadLevel-StandBy"){
			Application.LoadLevel ("StandBy");
		}
		if(pMessage == "LoadLevel-AvatarEditor"){
			Application.LoadLevel ("AvatarEditor");
		}
		if(pMessage == "LoadLevel-Preview"){
            Application.LoadLevel("Preview");
		}
		if(pMessage == "LoadLevel-Editor"){
            Application.LoadLevel("Editor");
		}
		
		if(pMessage.StartsWith("setCameraMode")){
			BloxCamera bc = FindObjectOfType(typeof(BloxCamera)) as BloxCamera;
			if(bc){
				// There is no separator, so "setCameraMode0" makes the camera orthographic and any
				// other suffix makes it perspective.
				bc.isOrthographic = pMessage.Substring(13) == "0";
			}
		}
		
		if(pMessage == "getCurrentBloxData"){
			BloxManager manager = FindObjectOfType(typeof(BloxManager)) as BloxManager;
			string data;
			// This compares the exact runtime type, so only a BloxAvatarManager serialises with an
			// empty Bounds; every other manager passes its own bounding box.
			if(manager != null && manager.GetType() == typeof(BloxAvatarManager)){
				data = manager != null ? manager.bloxRenderer.bloxData.ToString(new Bounds()) : String.Empty;
			}
			else{
				data = manager != null ? manager.bloxRenderer.bloxData.ToString(manager.getBoundBox()): String.Empty;
			}
			
			
			// With no manager in the scene, data is String.Empty and the reply is just
			// "BloxData-".
			appManager.externalInterface.send("BloxData-"+data);

		}
		
		if(pMessage.StartsWith("resetCamera")){
			// Format "resetCamera?<w>&<h>", where "0" for either value means the current Screen
			// width or height.
			string [] strArr = pMessage.Split(new char[]{'?'});
			string [] params1 = strArr[1].Split(new char[]{'&'});
			int w = params1[0] != "0" ? int.Parse(params1[0]) : Screen.width;
			int h = params1[1] != "0" ? int.Parse(params1[1]) : Screen.height;
			BloxCamera bloxCamera = FindObjectOfType(typeof(BloxCamera)) as BloxCamera;
			bloxCamera.reset(false);
			// The last argument is 1.1 here, while captureScreenshot passes 1.2 when it recenters.
			bloxCamera.centerBlox(false, w, h, 1.1f);
		}
		
		if(pMessage.StartsWith("captureScreenshot")){
			string [] strArr = pMessage.Split(new char[]{'?'});
			string [] params1 = strArr[1].Split(new char[]{'&'});
			
			Cursor cursor = FindObjectOfType(typeof(Cursor)) as Cursor;
			bool cursorWasVisible = false;
			// The cursor is hidden before capture and shown again afterwards only if it was
			// visible to begin with, so an already hidden cursor stays hidden.
			if(cursor){
				cursorWasVisible = cursor.isCursorVisible;;
				cursor.hide();
			}
			
			// Format "captureScreenshot?<w>&<h>&<fileName>&<recenter>". With any other argument
			// count, nothing is captured, but the cursor is still restored below.
			if(params1.Length == 4){
				int w = params1[0] != "0" ? int.Parse(params1[0]) : Screen.width;
				int h = params1[1] != "0" ? int.Parse(params1[1]) : Screen.height;
				
				BloxCamera bloxCamera = FindObjectOfType(typeof(BloxCamera)) as BloxCamera;
				if(params1[3] == "true"){
					bloxCamera.reset(false);
					bloxCamera.centerBlox(false, w, h, 1.2f);
				}
				
				// The folder sits beside persistentDataPath, under its parent directory, and is
				// created on first use.
				string folderPath = DirectoryUtils.pathByRemovingLastPathComponent(Application.persistentDataPath) + "/tmp/brilafen/capture";
				if(!Directory.Exists(folderPath)){
					Directory.CreateDirectory(folderPath);
				}
				string filePath = folderPath + "/" + params1[2];
				
				// A file name such as "../x.png" resolves outside the capture folder, so it is
				// skipped without a reply to the host.
				if(isInsideFolder(folderPath, filePath)){
					if(File.Exists(filePath)){
						// Any earlier capture with the same name is removed before the new bytes
						// are written.
						File.Delete(filePath);
					}
					
					File.WriteAllBytes(filePath, bloxCamera.captureScreen(w, h));
					// Sent only after the file has been written.
					appManager.externalInterface.send("BloxCaptureComplete");
				}
			}
			if(cursorWasVisible){
				cursor.show();
			}
		}
		
		if(pMessage.StartsWith("exportToObj")){
			string [] strArr = pMessage.Split(new char[]{'?'});
			// Format "exportToObj?<fileName>&<bloxJson>"; the file name is used without an
			// extension for the .obj, .mtl and .zip files.
			string [] params1 = strArr[1].Split(new char[]{'&'});
			string folderPath = DirectoryUtils.pathByRemovingLastPathComponent(Application.persistentDataPath) + "/tmp/brilafen/export";
			string fileName = params1[0];
			string bloxData = params1[1];
			// All three output paths must resolve inside the export folder before anything is
			// created or written.
			if(isInsideFolder(folderPath, folderPath+"/"+fileName+".zip")
				&& isInsideFolder(folderPath, folderPath+"/"+fileName+".obj")
				&& isInsideFolder(folderPath, folderPath+"/"+fileName+".mtl")){
				if(!Directory.Exists(folderPath)){
					Directory.CreateDirectory(folderPath);
				}
				ObjExporter.Export(new BloxData(BloxDataParser.parseJSON(bloxData, null, default(Vector3int?))), folderPath, fileName);
				// The exporter writes the .obj and .mtl files into the folder; they are zipped
				// together, then the loose copies are deleted, so only the .zip remains.
				ZipUtils.zipFiles(folderPath+"/"+fileName+".zip", new string[]{folderPath+"/"+fileName+".obj", folderPath+"/"+fileName+".mtl"});
				File.Delete(folderPath+"/"+fileName+".obj");
				File.Delete(folderPath+"/"+fileName+".mtl");
				// The reply carries the bare file name, without the .zip extension.
				appManager.externalInterface.send("ExportComplete-"+fileName);
			}
		}	
		
		if(pMessage == "enableAutoRotate"){
			BloxManager bloxManager = FindObjectOfType(typeof(BloxManager)) as BloxManager;
			if(bloxManager != null){
				bloxManager.autorotate = true;
			}
		}
		
		if(pMessage == "disableAutoRotate"){
			BloxManager bloxManager = FindObjectOfType(typeof(BloxManager)) as BloxManager;
			if(bloxManager != null){
				bloxManager.autorotate = false;
			}
		}
		
		if(pMessage == "resetBloxTransform"){
			BloxManager bloxManager = FindObjectOfType(typeof(BloxManager)) as BloxManager;
			if(bloxManager != null){
				// Resets the manager's own transform to the origin and no rotation.
				bloxManager.transform.position = Vector3.zero;
				bloxManager.transform.rotation = Quaternion.identity;
			}
		}
		
		if(pMessage.StartsWith("setBloxTransformPosition")){
			string [] strArr = pMessage.Split(new char[]{'?'});
			// Format "setBloxTransformPosition?<x>&<y>&<z>", in world units.
			string [] params1 = strArr[1].Split(new char[]{'&'});
			BloxManager bloxManager = FindObjectOfType(typeof(BloxManager)) as BloxManager;
			if(bloxManager != null){
				bloxManager.transform.position = new Vector3(float.Parse(params1[0]),float.Parse(params1[1]),float.Parse(params1[2]));
			}
		}
		
		if(pMessage.StartsWith("setBloxTransformRotation")){
			string [] strArr = pMessage.Split(new char[]{'?'});
			// Format "setBloxTransformRotation?<x>&<y>&<z>", read as Euler angles in degrees.
			string [] params1 = strArr[1].Split(new char[]{'&'});
			BloxManager bloxManager = FindObjectOfType(typeof(BloxManager)) as BloxManager;
			if(bloxManager != null){
				bloxManager.transform.rotation = Quaternion.Euler(float.Parse(params1[0]),float.Parse(params1[1]),float.Parse(params1[2]));
			}
		}
		
		if(pMessage.StartsWith("LoadBloxData-")){
			BloxManager bloxManager = FindObjectOfType(typeof(BloxManager)) as BloxManager;
			// Substring(13) drops "LoadBloxData-", and the rest of the message goes to initBlox
			// unchanged.
			bloxManager.initBlox(pMessage.Substring(13));
		}
			
		if(pMessage.StartsWith("SetEditorSensitivity-")){
			// Substring(21) drops "SetEditorSensitivity-".
			float sens = float.Parse(pMessage.Substring(21));
			LBModel model = FindObjectOfType(typeof(LBModel)) as LBModel;
			model.toolsSettings.sensitivity = sens;
		}

		if(pMessage.StartsWith("SetEditorTool-")){
			// Substring(14) drops "SetEditorTool-". Numbers 0 to 8 map to tools in the order
			// below; any other number leaves the current tool unchanged.
			int tool = int.Parse(pMessage.Substring(14));
			
			EditorManager editor = FindObjectOfType(typeof(EditorManager)) as EditorManager;
			if(editor){
				switch(tool){
				case 0:
                    editor.SelectedTool = Brilafen.Editor.EditorTool.ADD;
					break;
				case 1:
                    editor.SelectedTool = Brilafen.Editor.EditorTool.REMOVE;
					break;
				case 2:
                    editor.SelectedTool = Brilafen.Editor.EditorTool.PEN_ADD;
					break;
				case 3:
                    editor.SelectedTool = Brilafen.Editor.EditorTool.PEN_REMOVE;
					break;
				case 4:
                    editor.SelectedTool = Brilafen.Editor.EditorTool.UNDO;
					break;
				case 5:
                    editor.SelectedTool = Brilafen.Editor.EditorTool.REDO;
					break;
				case 6:
                    editor.SelectedTool = Brilafen.Editor.EditorTool.PAINT;
					break;
				case 7:
                    editor.SelectedTool = Brilafen.Editor.EditorTool.SELECT;
					break;
				case 8:
                    editor.SelectedTool = Brilafen.Editor.EditorTool.BRUSH;
					break;
				}
			}
		}
		
		if(pMessage.StartsWith("SetEditorColor-")){
			// Substring(15) drops "SetEditorColor-", and the rest is read as a hex colour string.
			Color newColor = ColorUtils.getColorByHexString(pMessage.Substring(15));
			EditorManager editor = FindObjectOfType(typeof(EditorManager)) as EditorManager;
			if(editor){
				editor.selectedColor = newColor;
			}
		}
		
		if(pMessage == "EditorUndo"){
			BloxManager manager = FindObjectOfType(typeof(BloxManager)) as BloxManager;
			manager.Undo();
		}
			
		if(pMessage == "EditorRedo"){
			BloxManager manager = FindObjectOfType(typeof(BloxManager)) as BloxManager;
			manager.Redo();
		}
		
		if(pMessage == "EditorDivide"){
			BloxManager manager = FindObjectOfType(typeof(BloxManager)) as BloxManager;
			manager.divide();
		}
		
		if(pMessage == "EditorToolSelectionCut")
		{
			EditorManager editor = FindObjectOfType(typeof(EditorManager)) as EditorManager;
			BloxManager manager = FindObjectOfType(typeof(BloxManager)) as BloxManager;
			if(editor)
			{
				// Cut and Copy both act on the box given by the editor cursor's position and size.
				manager.Cut(editor.getCursorPosition (), editor.getCursorSize ());
			}
		}
		
		if(pMessage == "EditorToolSelectionCopy")
		{
			EditorManager editor = FindObjectOfType(typeof(EditorManager)) as EditorManager;
			BloxManager manager = FindObjectOfType(typeof(BloxManager)) as BloxManager;
			if(editor)
			{
				manager.Copy(editor.getCursorPosition (), editor.getCursorSize ());
			}
		}
		
		if(pMessage == "EditorToolSelectionPaste")
		{
			EditorManager editor = FindObjectOfType(typeof(EditorManager)) as EditorManager;
			BloxManager manager = FindObjectOfType(typeof(BloxManager)) as BloxManager;
			if(editor)
			{
                // Paste only shows the existing copy buffer as a preview. Nothing is written until
                // PasteConfirm, and PasteCancel just clears the preview with no Undo, because
                // nothing was cut.
                editor.setPreview(manager.CopyBuffer);
            }
		}

		if(pMessage == "EditorToolSelectionPasteConfirm")
		{
			EditorManager editor = FindObjectOfType(typeof(EditorManager)) as EditorManager;
			// The preview is cleared before the real paste at the cursor position.
			editor.resetPreview ();
			BloxManager manager = FindObjectOfType(typeof(BloxManager)) as BloxManager;
			
			manager.Paste(editor.getCursorPosition(), EditorAction.ActionType.NORMAL, null); 
		}
		
		if(pMessage == "EditorToolSelectionPasteCancel")
		{
			EditorManager editor = FindObjectOfType(typeof(EditorManager)) as EditorManager;
			editor.resetPreview ();
		}
		
		if(pMessage == "EditorToolSelectionRotate")
		{
			EditorManager editor = FindObjectOfType(typeof(EditorManager)) as EditorManager;
			// Rotate first runs Move, which cuts the selection into the copy buffer and previews
			// it, then enables rotate mode on the editor.
			StartCoroutine(Move ());
			editor.IsCursorSelectModeRotate = true;
		}
		
		if(pMessage == "EditorToolSelectionRotateConfirm")
		{
			EditorManager editor = FindObjectOfType(typeof(EditorManager)) as EditorManager;
			editor.IsCursorSelectModeRotate = false;
			editor.resetPreview ();
			BloxManager manager = FindObjectOfType(typeof(BloxManager)) as BloxManager;
			
			// Confirming pastes the buffer with the ROTATE action type at the current cursor
			// position.
			manager.Paste(editor.getCursorPosition(), EditorAction.ActionType.ROTATE, null); 
		}
		
		if(pMessage == "EditorToolSelectionRotateCancel")
		{
			EditorManager editor = FindObjectOfType(typeof(EditorManager)) as EditorManager;
			editor.IsCursorSelectModeRotate = false;
			editor.resetPreview ();
			BloxManager manager = FindObjectOfType(typeof(BloxManager)) as BloxManager;
			// Undo reverts the cut that Move made when rotation started.
			manager.Undo ();
		}
		
		if(pMessage == "EditorToolSelectionRotateUp")
		{
			Cursor cursor = FindObjectOfType(typeof(Cursor)) as Cursor;
			// The four direction commands turn the previewed selection about the given axis.
			cursor.rotate (Vector3.up);
		}
		
		if(pMessage == "EditorToolSelectionRotateLeft")
		{
			Cursor cursor = FindObjectOfType(typeof(Cursor)) as Cursor;
			cursor.rotate (Vector3.left);
		}
		
		if(pMessage == "EditorToolSelectionRotateDown")
		{
			Cursor cursor = FindObjectOfType(typeof(Cursor)) as Cursor;
			cursor.rotate (Vector3.down);
		}
		
		if(pMessage == "EditorToolSelectionRotateRight")
		{
			Cursor cursor = FindObjectOfType(typeof(Cursor)) as Cursor;
			cursor.rotate (Vector3.right);
		}
		
		
		
		
		if(pMessage == "EditorToolSelectionMirror")
		{
			EditorManager editor = FindObjectOfType(typeof(EditorManager)) as EditorManager;
			// Mirror follows the same cut, preview and confirm-or-undo sequence as Rotate, with
			// its own mode flag and the MIRROR action type.
			StartCoroutine(Move ());
			editor.IsCursorSelectModeMirror = true;
		}
		
		if(pMessage == "EditorToolSelectionMirrorConfirm")
		{
			EditorManager editor = FindObjectOfType(typeof(EditorManager)) as EditorManager;
			editor.IsCursorSelectModeMirror = false;
			editor.resetPreview ();
			BloxManager manager = FindObjectOfType(typeof(BloxManager)) as BloxManager;
			
			manager.Paste(editor.getCursorPosition(), EditorAction.ActionType.MIRROR, null); 
		}
		
		if(pMessage == "EditorToolSelectionMirrorCancel")
		{
			EditorManager editor = FindObjectOfType(typeof(EditorManager)) as EditorManager;
			editor.IsCursorSelectModeMirror = false;
			editor.resetPreview ();
			BloxManager manager = FindObjectOfType(typeof(BloxManager)) as BloxManager;
			manager.Undo();
			
		}
		
		if(pMessage == "EditorToolSelectionMirrorUp")
		{
			Cursor cursor = FindObjectOfType(typeof(Cursor)) as Cursor;
			// The four direction commands mirror the previewed selection along the given axis.
			cursor.mirror (Vector3.up);
		}
		
		if(pMessage == "EditorToolSelectionMirrorLeft")
		{
			Cursor cursor = FindObjectOfType(typeof(Cursor)) as Cursor;
			cursor.mirror (Vector3.left);
		}
		
		if(pMessage == "EditorToolSelectionMirrorDown")
		{
			Cursor cursor = FindObjectOfType(typeof(Cursor)) as Cursor;
			cursor.mirror (Vector3.down);
		}
		
		if(pMessage == "EditorToolSelectionMirrorRight")
		{
			Cursor cursor = FindObjectOfType(typeof(Cursor)) as Cursor;
			cursor.mirror (Vector3.right);
		}
		
		if(pMessage == "EditorToolSelectionMove")
		{
			// A plain move cuts and previews without setting any mode flag; the Confirm and Cancel
			// commands below paste with NORMAL or undo the cut.
			StartCoroutine(Move ());
		}
		
		if(pMessage == "EditorToolSelectionMoveConfirm")
		{
			EditorManager editor = FindObjectOfType(typeof(EditorManager)) as EditorManager;
			editor.resetPreview ();
			BloxManager manager = FindObjectOfType(typeof(BloxManager)) as BloxManager;
			
			manager.Paste(editor.getCursorPosition(), EditorAction.ActionType.NORMAL, null); 
		}
		
		if(pMessage == "EditorToolSelectionMoveCancel")
		{
			EditorManager editor = FindObjectOfType(typeof(EditorManager)) as EditorManager;
			editor.resetPreview ();
			BloxManager manager = FindObjectOfType(typeof(BloxManager)) as BloxManager;
			manager.Undo();
		}
		
		if(pMessage.StartsWith("setAvatarGender-")){
			string sex = pMessage.Substring(16);
			// "0" maps to enum value 0; any other suffix maps to 1.
			model.sex = (LBModel.AvatarSex) (sex == "0" ? 0 : 1);
		}
		
		
		if(pMessage.StartsWith("setAvatarSize-")){
			string sex = pMessage.Substring(14);
			// Same 0-or-1 rule as gender, applied to weight, even though the local is named sex.
			model.weight = (LBModel.AvatarWeight) (sex == "0" ? 0 : 1);
		}
		
		if(pMessage.StartsWith("setAvatarChin-")){
			int chin = int.Parse(pMessage.Substring(14));
			// Only 0, 1 and 2 change the chin; other numbers are ignored.
			switch(chin){
			case 0:
				model.chin = LBModel.AvatarChin.LIGHT;
				break;
			case 1:
				model.chin = LBModel.AvatarChin.NORMAL;
				break;
			case 2:
				model.chin = LBModel.AvatarChin.BOLD;
				break;
			}
		}
		
		if(pMessage.StartsWith("setAvatarFeature-")){
			// Format "setAvatarFeature-<feature>-<a>-<b>", where a and b are passed unchanged to
			// the AvatarFeature constructor.
			string [] strArr = pMessage.Split(new char[]{'-'});
			int feature = int.Parse(strArr[1]);
			
			BloxAvatarManager manager = FindObjectOfType(typeof(BloxAvatarManager)) as BloxAvatarManager;
			
			switch(feature){
			case 0:
				// Haircut and clothes are only stored in the model here, while features 3 to 7 are
				// also applied to the avatar manager when one exists.
				model.haircut = new AvatarFeature(AvatarFeature.AvatarFeatureType.HAIRCUT, strArr[2], strArr[3]);
				break;
			case 1:
				model.clothes = new AvatarFeature(AvatarFeature.AvatarFeatureType.CLOTHES, strArr[2], strArr[3]);
				break;
			case 3:
				model.eyebrow = new AvatarFeature(AvatarFeature.AvatarFeatureType.EYEBROW, strArr[2], strArr[3]);
				if(manager != null){
					// The eye feature is applied again after eyebrow, and after nose in case 5.
					manager.setFeature(model.eyebrow);
					manager.setFeature(model.eye);
				}
				break;
			case 4:
				model.eye = new AvatarFeature(AvatarFeature.AvatarFeatureType.EYE, strArr[2], strArr[3]);
				if(manager != null){
					manager.setFeature(model.eye);
				}
				break;
			case 5:
				model.nose = new AvatarFeature(AvatarFeature.AvatarFeatureType.NOSE, strArr[2], strArr[3]);
				if(manager != null){
					manager.setFeature(model.nose);
					manager.setFeature(model.eye);
				}
				break;
			case 6:
				model.ear = new AvatarFeature(AvatarFeature.AvatarFeatureType.EAR, strArr[2], strArr[3]);
				if(manager != null){
					manager.setFeature(model.ear);
				}
				break;
			case 7:
				model.mouth = new AvatarFeature(AvatarFeature.AvatarFeatureType.MOUTH, strArr[2], strArr[3]);
				if(manager != null){
					manager.setFeature(model.mouth);
				}
				break;
			}
		}
		
		if(pMessage.StartsWith("setAvatarFeatures-")){
			BloxAvatarManager manager = FindObjectOfType(typeof(BloxAvatarManager)) as BloxAvatarManager;
			// Format "setAvatarFeatures-<f>&<a>&<b>-<f>&<a>&<b>...". Each '-' group updates one
			// model feature, and the avatar is applied once after the loop.
			string [] strArr = pMessage.Substring(18).Split(new char[]{'-'});
			foreach(string s in strArr){
				string [] attributes = s.Split(new char[]{'&'});
				int feature = int.Parse(attributes[0]);
				switch(feature){
				case 0:
					model.haircut = new AvatarFeature(AvatarFeature.AvatarFeatureType.HAIRCUT, attributes[1], attributes[2]);
					break;
				case 1:
					model.clothes = new AvatarFeature(AvatarFeature.AvatarFeatureType.CLOTHES, attributes[1], attributes[2]);
					break;
				case 3:
					model.eyebrow = new AvatarFeature(AvatarFeature.AvatarFeatureType.EYEBROW, attributes[1], attributes[2]);
					break;
				case 4:
					model.eye = new AvatarFeature(AvatarFeature.AvatarFeatureType.EYE, attributes[1], attributes[2]);
					break;
				case 5:
					model.nose = new AvatarFeature(AvatarFeature.AvatarFeatureType.NOSE, attributes[1], attributes[2]);
					break;
				case 6:
					model.ear = new AvatarFeature(AvatarFeature.AvatarFeatureType.EAR, attributes[1], attributes[2]);
					break;
				case 7:
					model.mouth = new AvatarFeature(AvatarFeature.AvatarFeatureType.MOUTH, attributes[1], attributes[2]);
					break;
				}
			}
				if(manager != null){
					// The array holds five features, so haircut and clothes are only stored in the
					// model.
					manager.setFeatures(
						new AvatarFeature[]{model.eyebrow, model.nose, model.eye, model.ear, model.mouth});
				}
			// BloxUpdated is sent even when no avatar manager is present.
			appManager.externalInterface.send("BloxUpdated");
		}
		
		if(pMessage.StartsWith("setAvatarFeatureColors-")){
			
			// Format "setAvatarFeatureColors-<feature>-<c1>-...-<c6>", which needs eight '-' parts
			// in all.
			string [] strArr = pMessage.Split(new char[]{'-'});
			
			BloxAvatarManager manager = FindObjectOfType(typeof(BloxAvatarManager)) as BloxAvatarManager;
			// Seven fixed key colours are replaced by six colours from the message; the first two
			// keys both take strArr[2]. The keys are distinct, so Add cannot hit a duplicate key.
			Dictionary<Color, Color> ddDictionary = new Dictionary<Color, Color>();
			ddDictionary.Add(ColorUtils.getColorByHexString("FFCC99"), ColorUtils.getColorByHexString(strArr[2]));
			ddDictionary.Add(ColorUtils.getColorByHexString("E69E55"), ColorUtils.getColorByHexString(strArr[2]));
			ddDictionary.Add(ColorUtils.getColorByHexString("E5662F"), ColorUtils.getColorByHexString(strArr[3]));
			ddDictionary.Add(ColorUtils.getColorByHexString("BA1921"), ColorUtils.getColorByHexString(strArr[4]));
			ddDictionary.Add(ColorUtils.getColorByHexString("002C3C"), ColorUtils.getColorByHexString(strArr[5]));
			ddDictionary.Add(ColorUtils.getColorByHexString("548691"), ColorUtils.getColorByHexString(strArr[6]));
			ddDictionary.Add(ColorUtils.getColorByHexString("A29EAF"), ColorUtils.getColorByHexString(strArr[7]));
			
			int feature = int.Parse(strArr[1]);
			// Colour maps for features 0 to 2 are only stored. Features 3 to 7 also reapply the
			// feature, so the new colours take effect at once.
			switch(feature){
			case 0:
				model.haircutsColors = ddDictionary;
				break;
			case 1:
				model.clothesColors = ddDictionary;
				break;
			case 2:
				model.shapeColors = ddDictionary;
				break;
			case 3:
				model.eyebrowColors = ddDictionary;
				if(manager != null){
					manager.setFeature(model.eyebrow);
				}
				break;
			case 4:
				model.eyeColors = ddDictionary;
				if(manager != null){
					manager.setFeature(model.eye);
				}
				break;
			case 5:
				model.noseColors = ddDictionary;
				if(manager != null){
					manager.setFeature(model.nose);
				}
				break;
			case 6:
				model.earColors = ddDictionary;
				if(manager != null){
					manager.setFeature(model.ear);
				}
				break;
			case 7:
				model.mouthColors = ddDictionary;
				if(manager != null){
					manager.setFeature(model.mouth);
				}
				break;
			}
			
			
		}
		
		if(pMessage == "initAvatar"){
			BloxAvatarManager manager = FindObjectOfType(typeof(BloxAvatarManager)) as BloxAvatarManager;
			manager.initAvatar();
		}
	}
	
	/// <summary>
	/// Started by the Move, Rotate and Mirror commands. It cuts the cursor's box into the copy
	/// buffer, waits for triggerCut to finish, then previews the buffer on the cursor.
	/// </summary>
	public IEnumerator Move(){
		appManager.externalInterface.send("ShowLoading");
		appManager.externalInterface.send("ShowLoading");
		BloxManager bloxManager = FindObjectOfType(typeof(BloxManager)) as BloxManager;
		Cursor cursor = FindObjectOfType(typeof(Cursor)) as Cursor;
		
		// The preview below has to wait for this nested coroutine, because it reads CopyBuffer.
		yield return StartCoroutine (bloxManager.triggerCut (cursor.getPosition (), cursor.getSize ()));
		cursor.preview (bloxManager.CopyBuffer);
		
		// Sent only if the coroutine runs to its end.
		appManager.externalInterface.send("HideLoading");
	}
	
	/// <summary>
	/// Unity calls this after a scene finishes loading, so the host learns when a LoadLevel-*
	/// command is complete.
	/// </summary>
	public void OnLevelWasLoaded(int level){
		appManager.externalInterface.send("LevelLoaded");
	}
	
	/// <summary>
	/// Both paths are made absolute first, so "." and ".." segments are resolved before comparing.
	/// The root gets a single trailing separator, so a sibling such as "capture2/x" does not match
	/// "capture/". The comparison is ordinal and case-sensitive.
	/// </summary>
	private static bool isInsideFolder(string folderPath, string filePath){
		string root = Path.GetFullPath(folderPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
		return Path.GetFullPath(filePath).StartsWith(root, StringComparison.Ordinal);
	}
}
