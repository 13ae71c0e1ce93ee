using System.Collections;
using System.Collections.Generic;
using UnityEngine;

///<summary>
/// Holds a reference to some objects - we use it in the starscape, and in world select
/// so we can access specific sets of textures etc
///</summary>
public class DmDataArray : MonoBehaviour
{	// attach to empty object and load data into from prefab or serialise with csv
	public bool MakePersistent = false;
	
	public Object[] objects;
	
	private Dictionary<string, object> objectsDictionary;
	
	void Awake()
	{
		// Only on Awake, so setting MakePersistent later has no effect.
		if (MakePersistent)
		{	// upate to make sure this persits.
			DontDestroyOnLoad(gameObject);
		}
		
		// make the dictionary -
		objectsDictionary = new Dictionary<string, object>();
		// Names become keys, so two entries with the same name make Add throw, and a null entry
		// throws too.
		foreach (Object o in objects) {
			objectsDictionary.Add(o.name, o);	
		}
	}
	
	public void AddObject(Object newObj)
	{	// add an object on (i doubt we'll use this)
		ArrayList tempArray = new ArrayList();
		
		if ( objects != null )
		{	
			tempArray = new ArrayList(objects);
		}
		
		tempArray.Add(newObj);		
		// Rebuilds the array but never the dictionary, so name lookups only find it through the
		// linear scan.
		objects = (Object[])tempArray.ToArray(typeof(Object));
	}

	public Texture[] GetObjectsAsTexture()
	{	// cast the objects as textures - need to do this for a texture array
		ArrayList tempArray = new ArrayList(objects);
		// Every entry must be a Texture, or ToArray throws InvalidCastException.
		return (Texture[])tempArray.ToArray(typeof(Texture));
	}
	
	public void SetObjects( Object[] objs )
	{
		objects = objs;
	}
	
	public List<Texture> getObjectsAsTextureList()
	{
		List<Texture> outList = new List<Texture>();
		
		foreach (Object o in objects) {
			outList.Add((Texture)o);
		}
		
		return outList;
	}
	
	public Texture GetTextureByName(string name)
	{	// returns the first texture with a specific name.
		Texture returnTexture = null;
		
		if (objectsDictionary.ContainsKey(name)) {
			try {
				// The as cast yields null rather than throwing, so a wrong type falls through to
				// the scan below.
				returnTexture = objectsDictionary[name] as Texture;	
			} catch {
				Debug.LogWarning("Could not cast : " + name + " as a Texture in DmDataArray");
			}
		} 
		
		if (returnTexture == null) {
			// do old way:
			foreach (Texture t in objects)
			{
				if (t.name.Equals(name))
				{
					returnTexture = t;
					break;
				}
			}
		}
		
		return returnTexture;
	}
	
	public Texture2D GetTexture2DByName(string name)
	{	// returns the first texture with a specific name.
		Texture2D returnTexture = null;

		if (objectsDictionary.ContainsKey(name)) {
			try {
				returnTexture = objectsDictionary[name] as Texture2D;	
			} catch {
				Debug.LogWarning("Could not cast : " + name + " as a Texture2D in DmDataArray");
			}
		} 
		
		if (returnTexture == null) {
			// do old way:		
			foreach (Texture2D t in objects)
			{
				if (t.name.Equals(name))
				{
					returnTexture = t;
					break;
				}
			}
		}
		
		return returnTexture;
	}
	
	public Material GetMaterialByName(string name)
	{	// returns the first material with a specific name.
		Material returnMaterial = null;

		if (objectsDictionary.ContainsKey(name)) {
			try {
				returnMaterial = objectsDictionary[name] as Material;	
			} catch {
				Debug.LogWarning("Could not cast : " + name + " as a Material in DmDataArray");
			}
		} 
		
		if (returnMaterial == null) {
			// do old way:
			foreach (Material t in objects)
			{
				if (t.name.Equals(name))
				{
					returnMaterial = t;
					break;
				}
			}
		}
		
		return returnMaterial;
	}
	
	public string GetRandomMaterialName()
	{
		// objects.Length-1 is passed as the upper bound; whether it can be picked depends on
		// RandomInt. An empty array gives -1.
		int randIndex = EvbeNia.LgBaseClass.RandomInt(0, objects.Length-1);
		
		return ((Material)objects[randIndex]).name.Replace("(UnityEngine.Material)", string.Empty);
	}
}
