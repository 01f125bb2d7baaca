/*
 * Builds a voxel avatar from zipped voxel text files and swaps single face features on it while it
 * is shown. Start prepares an extraction folder beside the persistent data folder and, only in the
 * editor, fills the shared model with a fixed set of features and color maps before calling
 * initAvatar. initAvatar unzips the body shape picked from sex, weight and chin, merges hair,
 * clothes and face features into one BloxData and hands it to the inherited renderer. For each
 * face feature a stored BloxData is kept, which setFeature and setFeatures remove from the
 * renderer, add back, and then rebuild from the newly loaded feature. Every load unzips into the
 * same folder and reads the same blox.txt, so each unzip must be followed by its own read before
 * the next unzip.
 */
using System;
using System.Collections.Generic;
using System.IO;

using UnityEngine;

public class BloxAvatarManager : BloxManager
{
	/// <summary>
	/// Scene model holding the chosen sex, weight, chin, features and color maps; it is read by
	/// every loading method, so it must be found before initAvatar, setFeature or setFeatures run.
	/// </summary>
	private LBModel model;
	/// <summary>
	/// Parent folder of Application.dataPath, e.g. "/a/b/Data" becomes "/a/b".
	/// </summary>
	private string rootPath;

	/// <summary>
	/// One stored voxel set per face feature, built in initAvatar and replaced whenever that
	/// feature is swapped; they stay null until initAvatar has run, and setFeature and setFeatures
	/// dereference them.
	/// </summary>
	private BloxData eyebrowReset;
	private BloxData eyeReset;
	private BloxData noseReset;
	private BloxData earReset;
	private BloxData mouthReset;

	void OnGUI()
	{
	}
	
	public override void Start()
	{
		// The base start runs first so that inherited state exists before the model is looked up.
		base.Start();

		// FindObjectOfType yields null when no LBModel is in the scene, and nothing below checks
		// for that.
		model = FindObjectOfType (typeof(LBModel)) as LBModel;
		rootPath = Application.dataPath;
		// LastIndexOf finds the final slash, so the substring keeps everything before the last
		// path part.
		rootPath = rootPath.Substring(0, rootPath.LastIndexOf("/"));
		// The extraction folder sits in the parent of persistentDataPath; both levels are created
		// only when missing so later unzips have a target.
		if (!Directory.Exists(DirectoryUtils.pathByRemovingLastPathComponent(Application.persistentDataPath) + "/tmp/brilafen"))
		{
			Directory.CreateDirectory(DirectoryUtils.pathByRemovingLastPathComponent(Application.persistentDataPath) + "/tmp/brilafen/");
		}

		if (!Directory.Exists(DirectoryUtils.pathByRemovingLastPathComponent(Application.persistentDataPath) + "/tmp/brilafen/avatar"))
		{
			Directory.CreateDirectory(DirectoryUtils.pathByRemovingLastPathComponent(Application.persistentDataPath) + "/tmp/brilafen/avatar");
		}
		
		// Outside the editor Start neither fills the model nor calls initAvatar, so the model
		// fields must be set before initAvatar is called.
		if(Application.isEditor)
		{
			// new variables
			model.sex = LBModel.AvatarSex.MALE;
			model.weight = LBModel.AvatarWeight.BIG;
			model.chin = LBModel.AvatarChin.NORMAL;
			
			// new features objects
			model.haircut = new AvatarFeature(AvatarFeature.AvatarFeatureType.HAIRCUT, "HAIR_BIG_SHORT_001", "haircuts/hair_" + ((model.weight == LBModel.AvatarWeight.SMALL) ? "small" : "big") + "_short_010");
			model.clothes = new AvatarFeature(AvatarFeature.AvatarFeatureType.CLOTHES, "CLOTHES_MAN_BIG_019", "clothes/clothes_man_" + ((model.weight == LBModel.AvatarWeight.SMALL) ? "small" : "big") + "_019");
			model.eyebrow = new AvatarFeature(AvatarFeature.AvatarFeatureType.EYEBROW, "EYEBROW_001", "eyebrows/eyebrow_001");			
			model.eye = new AvatarFeature(AvatarFeature.AvatarFeatureType.EYE, "EYES_001", "eyes/eyes_001");			
			model.nose = new AvatarFeature(AvatarFeature.AvatarFeatureType.NOSE, "NOSE_A_001", "noses/nose_a_001");			
			model.ear = new AvatarFeature(AvatarFeature.AvatarFeatureType.EAR, "EAR_SMALL_001", "ears/ear_" + ((model.weight == LBModel.AvatarWeight.SMALL) ? "small" : "big") + "_001");			
			model.mouth = new AvatarFeature(AvatarFeature.AvatarFeatureType.MOUTH, "MOUTH_BASE_001", "mouths/mouth_base_001");
			
			// new colors lists
			model.shapeColors = new Dictionary<Color, Color>() { 
				{ ColorUtils.getColorByHexString("FFCC99"), ColorUtils.getColorByHexString("402000") },
			};

			model.haircutsColors = new Dictionary<Color, Color>() { 
				{ ColorUtils.getColorByHexString("E69E55"), ColorUtils.getColorByHexString("663300") },
				{ ColorUtils.getColorByHexString("E5662F"), ColorUtils.getColorByHexString("663300") },
				{ ColorUtils.getColorByHexString("BA1921"), ColorUtils.getColorByHexString("000000") },
				{ ColorUtils.getColorByHexString("002C3C"), ColorUtils.getColorByHexString("000000") },
				{ ColorUtils.getColorByHexString("548691"), ColorUtils.getColorByHexString("000000") },
				{ ColorUtils.getColorByHexString("A29EAF"), ColorUtils.getColorByHexString("000000") }
			};

			model.clothesColors = new Dictionary<Color, Color>() { 
				{ ColorUtils.getColorByHexString("E69E55"), ColorUtils.getColorByHexString("ffffff") },
				{ ColorUtils.getColorByHexString("E5662F"), ColorUtils.getColorByHexString("000000") },
				{ ColorUtils.getColorByHexString("BA1921"), ColorUtils.getColorByHexString("000000") },
				{ ColorUtils.getColorByHexString("002C3C"), ColorUtils.getColorByHexString("000000") },
				{ ColorUtils.getColorByHexString("548691"), ColorUtils.getColorByHexString("000000") },
				{ ColorUtils.getColorByHexString("A29EAF"), ColorUtils.getColorByHexString("000000") }
			};

			model.eyebrowColors = new Dictionary<Color, Color>() { 
				{ ColorUtils.getColorByHexString("E69E55"), ColorUtils.getColorByHexString("402000") },
				{ ColorUtils.getColorByHexString("E5662F"), ColorUtils.getColorByHexString("663300") },
				{ ColorUtils.getColorByHexString("BA1921"), ColorUtils.getColorByHexString("663300") },
				{ ColorUtils.getColorByHexString("002C3C"), ColorUtils.getColorByHexString("663300") },
				{ ColorUtils.getColorByHexString("548691"), ColorUtils.getColorByHexString("663300") },
				{ ColorUtils.getColorByHexString("A29EAF"), ColorUtils.getColorByHexString("663300") }
			};

			model.eyeColors = new Dictionary<Color, Color>() { 
				{ ColorUtils.getColorByHexString("E69E55"), ColorUtils.getColorByHexString("402000") },
				{ ColorUtils.getColorByHexString("E5662F"), ColorUtils.getColorByHexString("000000") },
				{ ColorUtils.getColorByHexString("BA1921"), ColorUtils.getColorByHexString("663300") },
				{ ColorUtils.getColorByHexString("002C3C"), ColorUtils.getColorByHexString("000000") },
				{ ColorUtils.getColorByHexString("548691"), ColorUtils.getColorByHexString("000000") },
				{ ColorUtils.getColorByHexString("A29EAF"), ColorUtils.getColorByHexString("000000") }
			};

			model.noseColors = new Dictionary<Color, Color>() { 
				{ ColorUtils.getColorByHexString("E69E55"), ColorUtils.getColorByHexString("402000") },
				{ ColorUtils.getColorByHexString("E5662F"), ColorUtils.getColorByHexString("BF857D") },
				{ ColorUtils.getColorByHexString("BA1921"), ColorUtils.getColorByHexString("000000") },
				{ ColorUtils.getColorByHexString("002C3C"), ColorUtils.getColorByHexString("000000") },
				{ ColorUtils.getColorByHexString("548691"), ColorUtils.getColorByHexString("000000") },
				{ ColorUtils.getColorByHexString("A29EAF"), ColorUtils.getColorByHexString("000000") }
			};

			model.earColors = new Dictionary<Color, Color>() { 
				{ ColorUtils.getColorByHexString("E69E55"), ColorUtils.getColorByHexString("402000") },
				{ ColorUtils.getColorByHexString("E5662F"), ColorUtils.getColorByHexString("000000") },
				{ ColorUtils.getColorByHexString("BA1921"), ColorUtils.getColorByHexString("000000") },
				{ ColorUtils.getColorByHexString("002C3C"), ColorUtils.getColorByHexString("000000") },
				{ ColorUtils.getColorByHexString("548691"), ColorUtils.getColorByHexString("000000") },
				{ ColorUtils.getColorByHexString("A29EAF"), ColorUtils.getColorByHexString("000000") }
			};

			model.mouthColors = new Dictionary<Color, Color>() { 
				{ ColorUtils.getColorByHexString("E69E55"), ColorUtils.getColorByHexString("402000") },
				{ ColorUtils.getColorByHexString("E5662F"), ColorUtils.getColorByHexString("8C615E") },
				{ ColorUtils.getColorByHexString("BA1921"), ColorUtils.getColorByHexString("EB8D8D") },
				{ ColorUtils.getColorByHexString("002C3C"), ColorUtils.getColorByHexString("663300") },
				{ ColorUtils.getColorByHexString("548691"), ColorUtils.getColorByHexString("663300") },
				{ ColorUtils.getColorByHexString("A29EAF"), ColorUtils.getColorByHexString("000000") }
			};
			
			// inits avatar
			initAvatar();
		}
	}
	
	/// <summary>
	/// Inits the avatar.
	/// </summary>
	public void initAvatar()
	{
		// default data avatar
		BloxData avatarData = new BloxData(null);
		
		// name file model avatar
		string modelFile = string.Empty;
		// The shape name is assembled from three parts, e.g. MALE, BIG and NORMAL give
		// "man_big_chin_normal"; any sex other than MALE gives "woman_", and any chin other than
		// LIGHT or NORMAL gives "chin_bold".
		modelFile += ((model.sex == LBModel.AvatarSex.MALE) ? "man_" : "woman_");
		modelFile += ((model.weight == LBModel.AvatarWeight.SMALL) ? "small_" : "big_");
		modelFile += (model.chin == LBModel.AvatarChin.LIGHT) ? "chin_light" : (model.chin == LBModel.AvatarChin.NORMAL) ? "chin_normal" : "chin_bold";
		
		// Deleting the previous blox.txt means the read below sees only what this unzip writes,
		// rather than a file left by an earlier load.
		if(File.Exists(DirectoryUtils.pathByRemovingLastPathComponent(Application.persistentDataPath) + "/tmp/brilafen/avatar/blox.txt"))
		File.Delete(DirectoryUtils.pathByRemovingLastPathComponent(Application.persistentDataPath) + "/tmp/brilafen/avatar/blox.txt");
		
		if(Application.isEditor)
		{
		// The editor reads from the local bundle's shapes folder, while a build reads the zip
		// named after the shape directly in persistentDataPath.
		ZipUtils.unzip(Config.getVar("localRoot") + "/Resources/bundles/avatarFeatures.bundle/shapes/" + modelFile + ".zip",  DirectoryUtils.pathByRemovingLastPathComponent(Application.persistentDataPath) + "/tmp/brilafen/avatar");
		}else{
		ZipUtils.unzip(Application.persistentDataPath + "/" + modelFile + ".zip", DirectoryUtils.pathByRemovingLastPathComponent(Application.persistentDataPath) + "/tmp/brilafen/avatar");
		}
		avatarData.parseData(File.ReadAllText(DirectoryUtils.pathByRemovingLastPathComponent(Application.persistentDataPath) + "/tmp/brilafen/avatar/blox.txt"), model.shapeColors);
		
		BloxData haircutData = getFeatureData(model.haircut, model.haircutsColors);
		// Hair is merged with the flag set to true, while clothes and every face feature use
		// false.
		avatarData.addData(haircutData, true);
		BloxData clothesData = getFeatureData(model.clothes, model.clothesColors);
		avatarData.addData(clothesData, false);
		
		createBloxRenderer(avatarData);
		
		// The callback is set after the renderer exists, so that onBloxLoaded can recenter it once
		// loading ends.
		bloxRenderer.Delegate = onBloxLoaded;
		
		BloxData eyebrowData = getFeatureData(model.eyebrow, model.eyebrowColors);
		// Each stored set is built from the feature's voxels before any face feature is merged
		// into avatarData; setFeature later removes and re-adds exactly this set.
		eyebrowReset = new BloxData(getCurrentVoxels(eyebrowData.Voxels));
		BloxData eyeData = getFeatureData(model.eye, model.eyeColors);
		eyeReset = new BloxData(getCurrentVoxels(eyeData.Voxels));
		BloxData noseData = getFeatureData(model.nose, model.noseColors);
		noseReset = new BloxData(getCurrentVoxels(noseData.Voxels));
		BloxData earData = getFeatureData(model.ear, model.earColors);
		earReset = new BloxData(getCurrentVoxels(earData.Voxels));
		BloxData mouthData = getFeatureData(model.mouth, model.mouthColors);
		mouthReset = new BloxData(getCurrentVoxels(mouthData.Voxels));
		
		// Face features are merged in the order eyebrow, nose, eye, mouth, ear, which differs from
		// the order in which they were loaded.
		avatarData.addData(eyebrowData, false);
		avatarData.addData(noseData, false);
		avatarData.addData(eyeData, false);
		avatarData.addData(mouthData, false);
		avatarData.addData(earData, false);
		
		// The origin voxel is removed from the merged set, as getFeatureData does for each single
		// feature it loads.
		avatarData.Voxels.Remove(new Vector3int(0,0,0));
	}
	
	public override void onBloxLoaded()
	{
		// Recentering happens only when the renderer has at least one child Renderer, so an empty
		// model keeps its position.
		if (bloxRenderer.GetComponentsInChildren(typeof(Renderer)).Length > 0) {
			// Offsets the renderer by the negated bounds center divided by the x scale; e.g.
			// center (2,4,0) and scale.x 0.5 give (-4,-8,0). Only the x scale is used for all
			// three axes.
			bloxRenderer.transform.localPosition = -getBoundBox().center / transform.localScale.x;
		}
		
		base.onBloxLoaded();
	}

	public void setFeature(AvatarFeature pFeature)
	{
		// Does nothing when the renderer has not been created or has been destroyed.
		if(bloxRenderer) {
			BloxData newdata = new BloxData(null);
			
			// The type only selects which slot to refresh; the new voxels are loaded from the
			// model's field of that type, not from pFeature, so the model must hold the new
			// feature before this call. HAIRCUT and CLOTHES match no case and leave newdata empty.
			switch(pFeature.featureType)
			{
				case AvatarFeature.AvatarFeatureType.EYEBROW:
					// The stored set for the slot is removed and then added back before the slot's
					// stored set is rebuilt from the newly loaded data.
					bloxRenderer.RemoveVoxels(eyebrowReset.Voxels);
					bloxRenderer.AddVoxels(eyebrowReset.Voxels, true);
					
					newdata = getFeatureData(model.eyebrow, model.eyebrowColors);
					eyebrowReset = new BloxData(getCurrentVoxels(newdata.Voxels));
					break;
				
				case AvatarFeature.AvatarFeatureType.EYE:
					bloxRenderer.RemoveVoxels(eyeReset.Voxels);
					bloxRenderer.AddVoxels(eyeReset.Voxels, true);
					
					newdata = getFeatureData(model.eye, model.eyeColors);
					eyeReset = new BloxData(getCurrentVoxels(newdata.Voxels));
					break;
				
				case AvatarFeature.AvatarFeatureType.NOSE:
					bloxRenderer.RemoveVoxels(noseReset.Voxels);
					bloxRenderer.AddVoxels(noseReset.Voxels, true);
					
					newdata = getFeatureData(model.nose, model.noseColors);
					noseReset = new BloxData(getCurrentVoxels(newdata.Voxels));
					break;
				
				case AvatarFeature.AvatarFeatureType.EAR:
					bloxRenderer.RemoveVoxels(earReset.Voxels);
					bloxRenderer.AddVoxels(earReset.Voxels, true);
					
					newdata = getFeatureData(model.ear, model.earColors);
					earReset = new BloxData(getCurrentVoxels(newdata.Voxels));
					break;
				
				case AvatarFeature.AvatarFeatureType.MOUTH:
					bloxRenderer.RemoveVoxels(mouthReset.Voxels);
					bloxRenderer.AddVoxels(mouthReset.Voxels, true);
					
					newdata = getFeatureData(model.mouth, model.mouthColors);
					mouthReset = new BloxData(getCurrentVoxels(newdata.Voxels));
					break;
			}
				
			// The new feature's voxels are added only after its stored set has been replaced, then
			// the origin voxel is taken out of the renderer.
			bloxRenderer.AddVoxels(newdata.Voxels, true);
			bloxRenderer.RemoveVoxel(new Vector3int(0,0,0));
		}
	}
	
	/// <summary>
	/// Sets the features.
	/// </summary>
	/// <param name='pFeatures'>
	/// P features.
	/// </param>
	public void setFeatures(AvatarFeature[] pFeatures)
	{
		// Works like setFeature for each entry, but gathers all loaded features into one set and
		// adds it to the renderer in a single call at the end.
		if(bloxRenderer) {
			BloxData newdata = new BloxData(null);
			foreach(AvatarFeature tempFeature in pFeatures)
			{
				BloxData newfeaturedata = new BloxData(null);
				
				switch(tempFeature.featureType)
				{
					case AvatarFeature.AvatarFeatureType.EYEBROW:
						bloxRenderer.RemoveVoxels(eyebrowReset.Voxels);
						bloxRenderer.AddVoxels(eyebrowReset.Voxels, true);
						
						newfeaturedata = getFeatureData(model.eyebrow, model.eyebrowColors);
						eyebrowReset = new BloxData(getCurrentVoxels(newfeaturedata.Voxels));
						break;
					
					case AvatarFeature.AvatarFeatureType.EYE:
						bloxRenderer.RemoveVoxels(eyeReset.Voxels);
						bloxRenderer.AddVoxels(eyeReset.Voxels, true);
						
						newfeaturedata = getFeatureData(model.eye, model.eyeColors);
						eyeReset = new BloxData(getCurrentVoxels(newfeaturedata.Voxels));
						break;
					
					case AvatarFeature.AvatarFeatureType.NOSE:
						bloxRenderer.RemoveVoxels(noseReset.Voxels);
						bloxRenderer.AddVoxels(noseReset.Voxels, true);
						
						newfeaturedata = getFeatureData(model.nose, model.noseColors);
						noseReset = new BloxData(getCurrentVoxels(newfeaturedata.Voxels));
						break;
					
					case AvatarFeature.AvatarFeatureType.EAR:
						bloxRenderer.RemoveVoxels(earReset.Voxels);
						bloxRenderer.AddVoxels(earReset.Voxels, true);
						
						newfeaturedata = getFeatureData(model.ear, model.earColors);
						earReset = new BloxData(getCurrentVoxels(newfeaturedata.Voxels));
						break;
					
					case AvatarFeature.AvatarFeatureType.MOUTH:
						bloxRenderer.RemoveVoxels(mouthReset.Voxels);
						bloxRenderer.AddVoxels(mouthReset.Voxels, true);
						
						newfeaturedata = getFeatureData(model.mouth, model.mouthColors);
						mouthReset = new BloxData(getCurrentVoxels(newfeaturedata.Voxels));
						break;
				}
				
				// A type without a case adds an empty set here, so it changes nothing in the
				// merged result.
				newdata.addData(newfeaturedata, false);
			}
			
			bloxRenderer.AddVoxels(newdata.Voxels, true);
			bloxRenderer.RemoveVoxel(new Vector3int(0,0,0));
		}
	}

	/// <summary>
	/// Gets the feature data.
	/// </summary>
	/// <returns>
	/// The feature data.
	/// </returns>
	/// <param name='pFeature'>
	/// P feature.
	/// </param>
	/// <param name='replColors'>
	/// Repl colors.
	/// </param>
	public BloxData getFeatureData(AvatarFeature pFeature, Dictionary<Color, Color> replColors)
	{
		// Loads one feature: unzips its archive over the shared folder, parses blox.txt with the
		// given color map and returns the parsed voxels.
		BloxData data = new BloxData(null);

		if(Application.isEditor)
		{
		// The editor locates the archive by the feature's filepath inside the local bundle, while
		// a build uses its filename inside persistentDataPath.
		ZipUtils.unzip(Config.getVar("localRoot") + "/Resources/bundles/avatarFeatures.bundle/" + pFeature.filepath + ".zip",  DirectoryUtils.pathByRemovingLastPathComponent(Application.persistentDataPath) + "/tmp/brilafen/avatar");
		}else{
		ZipUtils.unzip(Application.persistentDataPath + "/" + pFeature.filename + ".zip", DirectoryUtils.pathByRemovingLastPathComponent(Application.persistentDataPath) + "/tmp/brilafen/avatar");
		}

		// The first branch is taken only for BIG weight with an eyebrow, a nose, an eye whose
		// reference lacks "GLASS", or a mouth whose reference has "BASE"; e.g. BIG with "EYES_001"
		// or "MOUTH_BASE_001" takes it, while ears and SMALL weight always use the second branch.
		if(model.weight==LBModel.AvatarWeight.BIG && ((pFeature.featureType == AvatarFeature.AvatarFeatureType.EYE && !pFeature.featureRef.Contains("GLASS"))|| pFeature.featureType == AvatarFeature.AvatarFeatureType.EYEBROW || pFeature.featureType == AvatarFeature.AvatarFeatureType.NOSE || (pFeature.featureType == AvatarFeature.AvatarFeatureType.MOUTH && pFeature.featureRef.Contains("BASE"))))
		{
		// The position passed as the third argument, (1,0,0), is the same position removed from
		// the result on the next line.
		data.parseData(File.ReadAllText(DirectoryUtils.pathByRemovingLastPathComponent(Application.persistentDataPath) + "/tmp/brilafen/avatar/blox.txt"), replColors, new Vector3int(1,0,0));
		data.Voxels.Remove(new Vector3int(1,0,0));
		
		}else{

		data.parseData(File.ReadAllText(DirectoryUtils.pathByRemovingLastPathComponent(Application.persistentDataPath) + "/tmp/brilafen/avatar/blox.txt"), replColors);
		// Without an extra argument, the origin voxel is the one removed from the parsed set.
		data.Voxels.Remove(new Vector3int(0,0,0));

		}
		return data;
	}
}
