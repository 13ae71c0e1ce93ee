/*
 * A clip is an array of frames, each holding a sheet index and a pixel rect, plus a frame rate.
 * Time maps to a frame by dividing by the frame length and truncating.
 */
using UnityEngine;
using EvbeNia;
using EvbeNia.LGJSONNODES;

public class SwAnimationClip {
	private float FPS;
	private float frameLength;
	private SwAnimFrame[] frames; 

	private Vector2 frameSize;
	
	/// <summary>
	/// The coordinates are flat x,y pairs: [0,0,64,0] with size 64 by 64 gives rects at (0,0) and
	/// (64,0), all on sheetIndex.
	/// </summary>
	public SwAnimationClip(float[] frameCoords, Vector2 size, int sheetIndex, float fps = 12.0f) {
		frameSize = size;
		LgBaseClass.DebugAssert(frameCoords.Length % 2 == 0, "There must be an Even number of frame coordinants to convert to a Rect Array");
		frames = new SwAnimFrame[frameCoords.Length / 2];
		for(int i = 0; i < frameCoords.Length / 2; i++) {
			frames[i].sheetIndex = sheetIndex;
			frames[i].frameBounds = new Rect(frameCoords[i * 2], frameCoords[i * 2 + 1], size.x, size.y);
		}
		SetFPS(fps);
	}
	
	/// <summary>
	/// Frames run from startFrame up to endFrame, exclusive. With 4 columns, 4 rows, size 32 and
	/// padding 2, index 5 is column 1 and row 1, so its rect starts at (36, 36); with sheetNum -1,
	/// index 17 falls on sheet 1.
	/// </summary>
	public SwAnimationClip(int startFrame, int endFrame, Vector2 size, Vector2 padding, int columns, int rows, float fps = 12.0f, int sheetNum = - 1) {
		
		frameSize = size;
		frames = new SwAnimFrame[endFrame - startFrame];
		for(int i = 0; i < endFrame - startFrame; i++) {
			if(sheetNum == -1) {
				frames[i].sheetIndex = (startFrame + i) / (columns * rows);
			} else {
				frames[i].sheetIndex = sheetNum;
			}
			frames[i].frameBounds = new Rect(((startFrame + i) % columns) * (size.x + padding.x) + padding.x, (((startFrame + i) / columns) % rows) * (size.y + padding.y) + padding.y, size.x, size.y);
		}
		SetFPS(fps);
	}
	
	public Vector2 GetFrameSize () {
		return frameSize;
	}
	
	public void SetFPS(float fps) {
		FPS = fps;
		LgBaseClass.DebugAssert(FPS > 0, "FPS must be greater than 0");
		// 12 fps gives a frame length of about 0.0833 s.
		frameLength = 1.0f / fps;
	}
	
	public float AnimDuration() {
		return (float)frames.Length * frameLength;
	} 
	
	public float FrameLength() {return frameLength;}
	
	public float SetFrame (int frame) {return (float)frame * frameLength;}
	
	public SwAnimFrame GetFrame (float animTime) {
		// Truncates, so a time at or past AnimDuration indexes past the end; UpdateAnimaton wraps
		// time first.
		int currentFrame = (int)(animTime / frameLength);
		return frames[currentFrame];
	}
}
