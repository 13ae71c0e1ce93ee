/*
 * Loads the sprite sheet config from JSON once, and for each config entry whose name matches a
 * GameObject in the scene builds a SwClipCollection of clips keyed by animation type.
 * CreateAnimationFromMaterial builds a collection at runtime instead: it clones a "SimplePlane"
 * object once per sheet under one shared parent. GetAnimation hands a collection out by name.
 * Every static member goes through onlyInstance, so the constructor must run before any of them,
 * and Destroy clears the instance so that a new manager can be made.
 */
using UnityEngine;
using System.Collections.Generic;
using EvbeNia;
using EvbeNia.FileIO;
using EvbeNia.LGJSONNODES;


public class SwAnimationManager : LgObject {
	/// <summary>
	/// Set by the constructor and cleared by Destroy; the static methods dereference it without a
	/// check.
	/// </summary>
	static SwAnimationManager onlyInstance;
	private Dictionary<string, SwClipCollection> animations;
	AllSpritesHash spriteHash;	
	private bool creationSetup;
	private GameObject sourceSimplePlane;
	private Transform animParent;
	
	public SwAnimationManager() : base("AnimationManager") {
		LgBaseClass.DebugAssert(onlyInstance == null, "Can't have two animation managers");
		onlyInstance = this;
		
		spriteHash = LoadAnimsFromJSON();
		
		creationSetup = false;
		animations = new Dictionary<string, SwClipCollection>();
		// Runs last because it reads spriteHash and adds to animations through onlyInstance, and
		// both are set above.
		InitializeAnimations();
	}
	
	public override void Destroy () {
		onlyInstance = null;
		base.Destroy ();
	}
	
	/// <summary>
	/// Config keys that have no GameObject of the same name in the scene get no collection, so a
	/// later GetAnimation for them throws.
	/// </summary>
	private static void InitializeAnimations() {
		string[] spriteKeys = onlyInstance.spriteHash.GetKeys();
		
		foreach(string key in spriteKeys)
		{
			GameObject gobj = GameObject.Find(key);
			if( gobj == null) {continue;} //skip gameobjects that haven't been created;
			
			onlyInstance.animations.Add(key, new SwClipCollection(gobj));
			
			List<SpriteSheetInfoHash> spriteObject = new List<SpriteSheetInfoHash>();
			
			// There are two config layouts. If a "SpriteSheet0" child exists, the entry spans
			// several sheets, read as SpriteSheet0 up to one less than the entry's key count.
			// Otherwise the entry is itself the only sheet.
			if(onlyInstance.spriteHash.GetSpriteInfo(key).GetSpriteSheetInfo(0) != null)
			{
				int spriteSheetsCount = onlyInstance.spriteHash.GetSpriteInfo(key).GetKeys().Length;
				for(int i = 0; i < spriteSheetsCount; ++i) {
							spriteObject.Add(onlyInstance.spriteHash.GetSpriteInfo(key).GetSpriteSheetInfo(i));
				}
			}
			else
			{
				spriteObject.Add(onlyInstance.spriteHash.GetSpriteInfo(key));
			}
			
			// j is the sheet's position in spriteObject; it becomes the sheet index of every frame
			// in that sheet's clips.
			int j = 0;
			foreach(SpriteSheetInfoHash spriteSubObj in spriteObject)
			{
				int[] tempTypes = spriteSubObj.animationType.ToArray();

				// With DifferentAnimFrames, each animation type takes its explicit frame positions
				// and frame size from the child keyed by the type number. Otherwise it is cut from
				// a grid.
				if(spriteSubObj.DifferentAnimFrames != null)
				{
					for(int i = 0; i < tempTypes.Length; ++i) 
					{
						int currentAnimType = tempTypes[i];
						SwAnimationClip newAnimation = new SwAnimationClip(
							spriteSubObj.DifferentAnimFrames.GetAnimFrameSet(tempTypes[i]).framesPositions.ToArray(),
							new Vector2(spriteSubObj.DifferentAnimFrames.GetAnimFrameSet(tempTypes[i]).animFrameWidth,spriteSubObj.DifferentAnimFrames.GetAnimFrameSet(tempTypes[i]).animFrameHeight),
							j, 12
							);
						// AddClip uses Dictionary.Add, so a type repeated on two sheets of one
						// entry throws.
						onlyInstance.animations[key].AddClip((SwAnimationType)currentAnimType, newAnimation);
					}
				}
				else
				{
					for(int i = 0; i < tempTypes.Length; ++i) {
						int currentAnimType = tempTypes[i];
						// frames holds a start and end pair for each type. For animationType [3,5]
						// and frames [0,8,8,12], type 3 gets frames 0 to 7 and type 5 gets frames
						// 8 to 11, because the end is exclusive.
						SwAnimationClip newAnimation = new SwAnimationClip(spriteSubObj.frames[i*2], spriteSubObj.frames[i*2+1],
						                                                                        spriteSubObj.animationsFrameSize[i], spriteSubObj.animationsPaddings[i], spriteSubObj.nrColumns, 
					                                                                        spriteSubObj.nrRows, 12, j);
						onlyInstance.animations[key].AddClip((SwAnimationType)currentAnimType, newAnimation);
					}
				}
				j++;
			}
		}
	}
	
	/// <summary>
	/// Reads the config text file and parses it straight into the typed hash tree.
	/// </summary>
	private static AllSpritesHash LoadAnimsFromJSON()
	{
		LgTxtFileReader reader = new LgTxtFileReader(); 
		string data = reader.ReadFile("ConfigFiles/SWUnitsSpriteSheetInfos");
		
		return SimpleNode.CreateFromJsonString<AllSpritesHash>(data);
	}
	
	/// <summary>
	/// A single material means a single sheet, so frames must fit in columns times rows.
	/// </summary>
	public static void CreateAnimationFromMaterial (string animName, string materialName, Vector2 size, int columns, int rows, int frames) {		
		Material[] materials = new Material[1];
		
		materials[0] = LgBaseClass.FindMaterial(materialName);
		
		CreateAnimationFromMaterial (animName, materials, size, columns, rows, frames);
	}
		
	public static void CreateAnimationFromMaterial (string animName, Material[] materials, Vector2 frameSize, int columns, int rows, int frames) {
		// Lazy one-time setup: it finds the template plane and creates the parent that holds every
		// runtime-built animation.
		if(!onlyInstance.creationSetup) {
			onlyInstance.sourceSimplePlane = LgBaseClass.FindGameObject("SimplePlane");
			GameObject parent = new GameObject("AnimationParent");
			onlyInstance.animParent = parent.transform;
			onlyInstance.creationSetup = true;
		}
		
		GameObject animObj = new GameObject(animName);
		animObj.transform.parent = onlyInstance.animParent;
		onlyInstance.animations.Add(animName, new SwClipCollection(animObj));

		// For example, 20 frames on a 4 by 4 grid gives ceil(1.25) = 2 sheets, and that must equal
		// the material count.
		int sheets = Mathf.CeilToInt((float)frames / (float)(rows * columns));
		LgBaseClass.DebugAssert(sheets == materials.Length, "Discrepency between material count and animation frame length");
		
		for(int i = 0; i < sheets; i++) {
			// Clones are named Sheet0, Sheet1 and so on, the names SwAnimatedSprite.InitSheets
			// matches in order.
			GameObject tempObj = (GameObject)Object.Instantiate(onlyInstance.sourceSimplePlane);
			tempObj.name = "Sheet" + i;
			tempObj.transform.parent = animObj.transform;
			
			onlyInstance.animations[animName].AssignMaterial(tempObj, materials[i]);
		}
		
		// A sheet number of -1 makes each frame's sheet come from its index, which matches the
		// clone order. Only_Anim is the type the parameterless PlayClip plays.
		SwAnimationClip clip = new SwAnimationClip(0, frames, frameSize, new Vector2(0, 0), columns, rows, 12, -1);
		onlyInstance.animations[animName].AddClip(SwAnimationType.Only_Anim, clip);
	}
	
	
	/// <summary>
	/// Dictionary lookup, so an unknown name throws KeyNotFoundException.
	/// </summary>
	public static SwClipCollection GetAnimation(string animID) {
		return onlyInstance.animations[animID];
	}
}
