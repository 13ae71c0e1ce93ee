/*
 * Plays an animation on its own clone of the collection's template. InitSheets gathers the child
 * sheet meshes, PlayClip picks a clip and its sheet, and UpdateAnimaton advances time every tick:
 * it switches sheets, rewrites the quad UVs when the frame changes, and drives fades. Only the
 * current sheet's renderer is left enabled. PlayClip must run before UpdateAnimaton,
 * FlipHorizontally, RandomizeTime or SetFrame, because they all read currentClip.
 */
using UnityEngine;
using System.Collections.Generic;
using EvbeNia;

public class SwAnimatedSprite {

	public SwClipCollection animation;
	private List<MeshFilter> sheets = new List<MeshFilter>();
	private List<Vector2> sheetSize = new List<Vector2>();
	public GameObject animatedObject;
	/// <summary>
	/// These are the corners of a unit quad centred on the origin; SetCurrentSheet scales them by
	/// the frame size, and their order pairs with the UV order in SetUVCoords.
	/// </summary>
	private static Vector2[] baseVerts;
	
	private float time;
	/// <summary>
	/// The frame number within the current clip, or -1 right after a clip starts, so that the next
	/// update counts frame 0 as newly reached.
	/// </summary>
	private int lastFrame;
	private bool firstTimeOnFrame;
	private float fadeTime;
	private float fadeLength;
	private Color spriteColor;
	private bool paused;
	private bool hidden;
	private bool flippedHorizontally = false;
	
	private SwAnimationClip currentClip;
	private int currentSheet;
	
	/// <summary>
	/// SW_Action_Unknown means no clip is queued.
	/// </summary>
	private SwAnimationType nextClip;
	
	static SwAnimatedSprite () {
		baseVerts = new Vector2[]{
			new Vector2(0.5f, -0.5f),
			new Vector2(-0.5f, -0.5f),
			new Vector2(0.5f, 0.5f),
			new Vector2(-0.5f, 0.5f)
		};
	}
	
	public SwAnimatedSprite (string name) {
		animation = SwAnimationManager.GetAnimation(name);
		
		animatedObject = animation.InstantiateSheets();
		InitSheets();
		
		fadeLength = 0.0f;
		fadeTime = 0.0f;
		spriteColor = Color.white;
		
		lastFrame = 0;
		firstTimeOnFrame = true;
		paused = false;
	}
	
	/// <summary>
	/// Children are taken only in sequence, Sheet0 then Sheet1 and so on. With children ordered
	/// Sheet1 then Sheet0, only Sheet0 is kept.
	/// </summary>
	private void InitSheets() {
		
		int count = 0;
		for(int i = 0; i < animatedObject.transform.childCount; i++) {
			
			GameObject child =  animatedObject.transform.GetChild(i).gameObject;
			if(child.name == "Sheet" + count) {
				count++;
				
				MeshFilter childFilter = child.GetComponent<MeshFilter>();
				Texture tex = childFilter.renderer.material.GetTexture("_MainTex");
				if(tex != null) {
					// Stores the reciprocal of the texture size, so pixel rects scale to 0 to 1
					// UVs; a 256 by 128 texture gives (1/256, 1/128).
					sheetSize.Add(new Vector2(1.0f/(float)tex.width,1.0f/(float)tex.height));
				} else {
					LgBaseClass.DebugLog("No texture found on material: " + childFilter.renderer.material.name);
					// A factor of 1 means rect values are used as UVs unchanged.
					sheetSize.Add(new Vector2(1.0f, 1.0f));
				}
				
				
				sheets.Add(childFilter);
			}

		}
	}
	
	public void FlipHorizontally(bool isFlipped) {
		flippedHorizontally = isFlipped;
		SetUVCoords(currentClip.GetFrame(time).frameBounds);
	}
	
	private void SetCurrentSheet(int sheetIndex) {
		
		currentSheet = sheetIndex;

		for(int i = 0; i < sheets.Count; i++) {
			
			if(i == currentSheet) {
				// Only the active sheet's quad is resized to the clip's frame size. It stays
				// visible during a fade even when marked hidden.
				Vector2 clipSize = currentClip.GetFrameSize();
				
				Mesh tempMesh = sheets[i].mesh;
				Vector3[] tempVerts = new Vector3[4];
				for(int j = 0; j < tempMesh.vertices.Length; j++) {
					tempVerts[j] = new Vector3(baseVerts[j].x * clipSize.x, baseVerts[j].y * clipSize.y, 0.0f);
				}
				tempMesh.vertices = tempVerts;
				tempMesh.RecalculateBounds();
				
				sheets[i].renderer.enabled = (!hidden) || fadeTime > 0.0f;
			} else {
				sheets[i].renderer.enabled = false;
			}
		}
	}
	
	public void PlayClip() {
		PlayClip(SwAnimationType.Only_Anim);
	}
	
	public void PlayClip(SwAnimationType desiredClip) {
		PlayClip(desiredClip, SwAnimationType.SW_Action_Unknown);
	}
	
	public void PlayClip(SwAnimationType desiredClip, SwAnimationType followingClip) {
		currentClip = animation.GetClip(desiredClip);
		nextClip = followingClip;
		time = 0.0f;
		// Resetting to -1 makes the first update treat frame 0 as new, so IsNowFrame(0) is true
		// then.
		lastFrame = -1;
		SetCurrentSheet(currentClip.GetFrame(time).sheetIndex);
		SetUVCoords(currentClip.GetFrame(time).frameBounds);
	}
	
	private void FlowIntoNextClip() {
		// Time keeps its wrapped remainder, and lastFrame = -1 makes the following UV update
		// happen.
		currentClip = animation.GetClip(nextClip);
		SetCurrentSheet(currentClip.GetFrame(time).sheetIndex);
		nextClip = SwAnimationType.SW_Action_Unknown;
		lastFrame = -1;
	}
	
	public void RandomizeTime() {
		time = LgBaseClass.RandomFloat(0.0f, currentClip.AnimDuration());
	}
	
	public void SetFrame(int frame) {
		// Converts the frame to a time, then a zero-delta update refreshes the sheet and UVs.
		time = currentClip.SetFrame(frame);
		UpdateAnimaton(0.0f);
	}
	
	public void SetFPS (float fps) {
		// The clips are shared by every sprite built from the same collection, so this changes
		// their speed too.
		List<SwAnimationClip> clips = animation.GetAllClips();
		foreach(SwAnimationClip clip in clips) {
			clip.SetFPS(fps);
		}
	}
	
	public void SetColor(Color newColor) {
		spriteColor = newColor;
		foreach(MeshFilter mFilter in sheets) {
			Material sheetMat = mFilter.renderer.material;
			sheetMat.SetColor("_Color", newColor);
		}
	}
	
	public void PauseAnimation(bool isPaused) {
		paused = isPaused;
	}
	
	/// <summary>
	/// A zero fadeTime applies at once and restores full alpha when showing. Otherwise a fade
	/// starts, and when hiding the renderer stays on until SetFade finishes.
	/// </summary>
	public void HideSprite(bool isHidden, float fadeTime = 0.0f){
		if(fadeTime == 0.0f) {
			hidden = isHidden;
			sheets[currentSheet].renderer.enabled = !hidden;
			if(!hidden) {
				SetColor(new Color(spriteColor.r, spriteColor.g, spriteColor.b, 1.0f));
			}
			fadeLength = 0.0f;
			this.fadeTime = 0.0f;
		} else {
			hidden = isHidden;
			if(!hidden) {
				sheets[currentSheet].renderer.enabled = true;
			}
			fadeLength = fadeTime;
			this.fadeTime = fadeTime;
		}
	}
	
	/// <summary>
	/// True only during the update in which this frame number was first reached.
	/// </summary>
	public bool IsNowFrame(int frame) {
		if(lastFrame == frame && firstTimeOnFrame) {
			return true;
		}
		
		return false;
	}
	
	public bool UpdateAnimaton (float deltaTime) {
		LgBaseClass.DebugAssert(currentClip != null, "Call PlayClip before calling UpdateAnimation!");
		
		bool animEnded = false;
		
		if(!paused) {
			time += deltaTime;
		}
		
		// Looks one delta ahead. With a duration of 1.0, time 0.95 and delta 0.05, this reports
		// the end one update before the wrap.
		if(time + deltaTime >= currentClip.AnimDuration()) {
			animEnded = true;
		}
		
		if(time >= currentClip.AnimDuration()) {
			// Removes whole durations: a time of 2.3 with a duration of 1 becomes 0.3.
			time -= (float)currentClip.AnimDuration() * ((int)(time / currentClip.AnimDuration()));
			if(nextClip != SwAnimationType.SW_Action_Unknown) {
				FlowIntoNextClip();
			}
		} 

		SwAnimFrame frame = currentClip.GetFrame(time);

		// At 12 fps a frame lasts about 0.0833 s, so time 0.3 gives frame 3.
		int currentFrame = (int)((float)time / currentClip.FrameLength());
		
		if(currentFrame != lastFrame) {
			firstTimeOnFrame = true;
			lastFrame = currentFrame;
		} else {
			firstTimeOnFrame = false;
		}
	
		if(frame.sheetIndex != currentSheet) {
			SetCurrentSheet(frame.sheetIndex);
		}
		
		// UVs are rewritten only when the frame number changes.
		if(firstTimeOnFrame) {
			SetUVCoords(frame.frameBounds);
		}
		
		SetFade(deltaTime);
		
		return animEnded;
	}
	
	private void SetFade(float deltaTime) {
		// Progress is 1 - fadeTime/fadeLength; with fadeLength 2 and 0.5 left it is 0.75, fed to a
		// linear interpolation from 1 to 0 when hiding and from 0 to 1 when showing.
		if(fadeTime > 0.0f && fadeLength != 0.0f) {
			fadeTime -= deltaTime;
		 	float r;
			if(hidden) {
				r = LgMath.InterpOnType(InterpType.Linear, 1, 0.0f, 1.0f - (fadeTime / fadeLength), true);
			} else {
				r = LgMath.InterpOnType(InterpType.Linear, 0.0f, 1.0f, 1.0f - (fadeTime / fadeLength), true);
			}
			SetColor(new Color(spriteColor.r, spriteColor.g, spriteColor.b, r));
		} else if(fadeTime <= 0.0f && fadeLength != 0.0f) {
		 	fadeLength = 0.0f;
			float result = 0.0f;
			if(hidden) {
				result = 0.0f;
				sheets[currentSheet].renderer.enabled = false;
			} else {
				result = 1.0f;
			}
			SetColor(new Color(spriteColor.r, spriteColor.g, spriteColor.b, result));
		}
	}
	
	private void SetUVCoords(Rect frameRect) {
		
		Mesh spriteMesh = sheets[currentSheet].mesh;
		
		if(flippedHorizontally) {
			// A flip swaps the left and right edges by moving x to the right edge and negating the
			// width.
			frameRect = new Rect(frameRect.left + frameRect.width, frameRect.top, -frameRect.width, frameRect.height);
		}
		
		int margin = 1;
		// The one-pixel inset flips sign with the rect so that it always points inward.
		int marginX = flippedHorizontally ? -margin : margin;
		
		// V is 1 minus the scaled y, because rect y counts down from the texture top; on a
		// 256-wide sheet, x from 32 to 64 maps to u from 33/256 to 63/256.
		Vector2[] uvCoords = new Vector2[]{
			new Vector2((frameRect.xMin + marginX) * sheetSize[currentSheet].x,          1.0f - ((frameRect.yMax - margin) * sheetSize[currentSheet].y)),           //One
            new Vector2((frameRect.xMax - marginX) * sheetSize[currentSheet].x,         1.0f - ((frameRect.yMax - margin) * sheetSize[currentSheet].y)),       //Two
            new Vector2((frameRect.xMin + marginX) * sheetSize[currentSheet].x,          1.0f - ((frameRect.yMin + margin) * sheetSize[currentSheet].y)),   //Three
            new Vector2((frameRect.xMax - marginX) * sheetSize[currentSheet].x,         1.0f - ((frameRect.yMin + margin) * sheetSize[currentSheet].y))  //Four
		};

		spriteMesh.uv = uvCoords;
	}
}
