/*
 * Holds one sprite's clips keyed by animation type, together with the template GameObject whose
 * clones become each sprite's visible sheets.
 */
using UnityEngine;
using System.Collections.Generic;
using EvbeNia;

public class SwClipCollection {
	
	private Dictionary<SwAnimationType, SwAnimationClip> clips;
	private GameObject sourceObject;
	
	public SwClipCollection(GameObject sourceObject) {
		clips = new Dictionary<SwAnimationType, SwAnimationClip>();
		this.sourceObject = sourceObject;
	}
	
	public bool HasClip(SwAnimationType type) {
		if(clips.ContainsKey(type)) {
			return true;
		} else {
			return false;
		}
	}
	
	public void AddClip(SwAnimationType type, SwAnimationClip newClip) {
		// A duplicate type throws, because Dictionary.Add rejects existing keys.
		clips.Add(type, newClip);
			
	}

	public List<SwAnimationClip> GetAllClips() {
		// The list is new, but the clip objects in it are shared with every caller.
		return new List<SwAnimationClip>(clips.Values);
	}
	
	public void AssignMaterial (GameObject gObject, Material material) {
		MeshFilter gObjectMesh = gObject.GetComponent<MeshFilter>();
		gObjectMesh.renderer.material = material;
	}
	

	public GameObject InstantiateSheets (){
		// Each call makes a fresh clone, so sprites never share meshes, though they do share this
		// collection's clips.
		return (GameObject)Object.Instantiate(sourceObject);
	}

	public SwAnimationClip GetClip(SwAnimationType clip) {
		if(!clips.ContainsKey(clip)) {
			// The message lists the available types; if the key is still missing, the indexer
			// below throws.
			LgBaseClass.DebugAssert("Sprite does not contain animation: " + clip + ". Available animations are: " + printAvailableClips());
		}
		
		return clips[clip];
	}
	
	private string printAvailableClips() {
		string retVal = string.Empty;
		foreach(KeyValuePair<SwAnimationType, SwAnimationClip> kvp in clips) {
			retVal += kvp.Key + "; ";
		}
		
		return retVal;
	}
}
