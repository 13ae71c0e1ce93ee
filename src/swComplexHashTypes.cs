/*
 * Gives typed access to the parsed sprite config. AllSpritesHash maps sprite names to
 * SpriteInfoHash entries; each entry either is one sheet or holds SpriteSheetN children, and each
 * sheet may carry DifferentAnimFrames keyed by type. Helpers turn "{x, y}" strings into Vector2.
 * Each property reads its node again on every access.
 */
using System;
using EvbeNia.LGJSONNODES;
using UnityEngine;

public class SwComplexHashTypes 
{
	public SwComplexHashTypes(){}
	
	public static Vector2 GetVector2(string sourceString)
	{
		// Splits on commas, spaces and braces and drops empty parts, so "{12, 4.5}" gives "12" and
		// "4.5". Extra numbers are ignored; fewer than two throw.
		string[] nums = sourceString.Split(", {}".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
		
		// float.Parse uses the invariant culture's decimal separator.
		return new Vector2(float.Parse(nums[0], System.Globalization.CultureInfo.InvariantCulture), float.Parse(nums[1], System.Globalization.CultureInfo.InvariantCulture));
	}
	
	public static Vector2[] GetVector2Array(string[] strArray)
	{
		Vector2[] myVectors = new Vector2[strArray.Length];
		for(int i = 0; i < strArray.Length; ++i)
		{
			myVectors[i] = GetVector2(strArray[i]);
		}
		return myVectors;
	}
	
}

public class AllSpritesHash : HashNode
{
	public AllSpritesHash(){}
	
	public SpriteInfoHash GetSpriteInfo(string spriteName)
	{
		return GetChild<SpriteInfoHash>(spriteName);
	}
}

/// <summary>
/// Extends the sheet type so that a single-sheet entry is read with the same accessors.
/// </summary>
public class SpriteInfoHash : SpriteSheetInfoHash
{
  public SpriteInfoHash(){}
	
  public SpriteSheetInfoHash GetSpriteSheetInfo(int index)
  {
  	// TryGetChild is used here because the manager treats a null result as a single-sheet entry.
  	return TryGetChild<SpriteSheetInfoHash>("SpriteSheet"+index);
  }
}

public class SpriteSheetInfoHash : HashNode
{
	public SpriteSheetInfoHash(){}
		
	public float unitBoxWidth 
	{
		get{ return GetValue<float>("unitBoxWidth"); }
	}
	public float unitBoxHeight
	{
		get{ return GetValue<float>("unitBoxHeight"); }
	}
	/// <summary>
	/// Each element is a "{w, h}" string, indexed by animation position.
	/// </summary>
	public Vector2[] animationsFrameSize
	{
		get{ return SwComplexHashTypes.GetVector2Array(GetChild<SimpleArrayNode<string>>("animationsFrameSize").ToArray()); }
	}
	public int nrRows
	{
		get{ return GetValue<int>("nrRows");}
	}
	public int nrColumns
	{
		get{ return GetValue<int>("nrColumns");}
	}
	public DifferentAnimFramesHash DifferentAnimFrames
	{
		// Optional; when present, the manager uses explicit positions instead of the grid.
		get{ return TryGetChild<DifferentAnimFramesHash>("DifferentAnimFrames");}
	}
	public SimpleArrayNode<string> animationNames
	{
		get{ return GetChild<SimpleArrayNode<string>>("animationNames");}
	}
	public Vector2[] animationsPaddings
	{
		get{ return SwComplexHashTypes.GetVector2Array(GetChild<SimpleArrayNode<string>>("animationsPaddings").ToArray()); }
	}
	public SimpleArrayNode<int> animationType
	{
		get{return GetChild<SimpleArrayNode<int>>("animationType");}
	}
	/// <summary>
	/// Start and end pairs, read by the manager at i*2 and i*2+1.
	/// </summary>
	public SimpleArrayNode<int> frames
	{
		get{return GetChild<SimpleArrayNode<int>>("frames");}
	}
}

public class DifferentAnimFramesHash : HashNode
{
	public DifferentAnimFramesHash(){}
	
	public AnimFrameInfoHash GetAnimFrameSet(int index)
	{
		// Type 7 is looked up under the key "7".
		return GetChild<AnimFrameInfoHash>(""+index);
	}
}

public class AnimFrameInfoHash : HashNode
{
	public AnimFrameInfoHash(){}
	
	public float animFrameHeight
	{
		get{return GetValue<float>("animFrameHeight");}
	}
	public float animFrameWidth
	{
		get{return GetValue<float>("animFrameWidth");}
	}
	/// <summary>
	/// Flat x,y pairs, as the first SwAnimationClip constructor expects.
	/// </summary>
	public SimpleArrayNode<float> framesPositions
	{
		get{return GetChild<SimpleArrayNode<float>>("framesPositions");}
	}
}
