using System.Text;
using System.Collections.Generic;
using UnityEngine;

namespace EvbeNia
{
	/// <summary>
	/// This class currently keeps a global list of all textures and materials in the loaded scene
	/// </summary>
	public class LgAssetManager : LgManager
	{
		public static LgAssetManager onlyInstance;
		
		/// <summary>
		/// Dictionaries of the texture and material assets
		/// </summary>
		private static Dictionary<string, Material> Materials;
		private static Dictionary<string, bool> AmbiguousMaterials;
		private static Dictionary<string, Texture> Textures;
		private static Dictionary<string, bool> AmbiguousTextures;
		
		public LgAssetManager() : 
			base("LgAssetManager")
		{
			LgBaseClass.DebugAssert(onlyInstance == null, "Multiple LgAssetManager instances not supported!");
			onlyInstance = this;
			Materials = new Dictionary<string, Material>();
			AmbiguousMaterials = new Dictionary<string, bool>();
			Textures = new Dictionary<string, Texture>();
			AmbiguousTextures = new Dictionary<string, bool>();
			RefreshAll();
		}
		
		public static Texture TryFindTexture(string name)
		{
			Texture tex = null;
			if (Textures != null)
			{
				if (AmbiguousTextures.ContainsKey(name))
				{
					LgBaseClass.DebugAssert(false, "There are multiple textures with the name: " + name);
				}
				if (Textures.ContainsKey(name))
				{
					tex = Textures[name];
				}
			}
			return tex;
		}
		
		public static Material TryFindMaterial(string name)
		{
			Material mat = null;
			if (Materials != null)
			{
				if (AmbiguousMaterials.ContainsKey(name))
				{
					LgBaseClass.DebugAssert(false, "There are multiple Materials with the name: " + name);
				}
				if (Materials.ContainsKey(name))
				{
					mat = Materials[name];
				}
			}
			return mat;
		}
		
		#region private functions
		void RefreshTexturesAndMaterials() 
		{
			// Clear
			Materials.Clear();
			AmbiguousMaterials.Clear();
			Textures.Clear();
			AmbiguousTextures.Clear();


#if TRACE_ASSET_MANAGER
			StringBuilder sb = new StringBuilder();
#endif
			// Fill Materials list
			Material[] list;
			object[] list2 = GameObject.FindObjectsOfTypeIncludingAssets(typeof(Material));
			list = list2 as Material[];
			for (int i = 0; i < list.Length; i++)
			{
				Material mat = list[i];
#if TRACE_ASSET_MANAGER
				sb.Append("Material: " + mat.name + ", ");
#endif
				
				// Material found use it
				AddMaterial(mat);
				if (mat.HasProperty("_MainTex") && mat.mainTexture != null) 
				{
					AddTexture(mat.mainTexture);
				} 
				else 
				{
#if TRACE_ASSET_MANAGER
					sb.Append("WARNING: " + mat.name + " has no texture, ");
#endif
				}
			}
			
			// add sharedMaterials of renderers
			MeshRenderer[] renderers = GameObject.FindObjectsOfType(typeof(MeshRenderer)) as MeshRenderer[];
			foreach (MeshRenderer rend in renderers) 
			{
				for (int m = 0 ; m < rend.sharedMaterials.Length; ++m) 
				{
					if (rend.sharedMaterials[m] != null) 
					{
						AddMaterial(rend.sharedMaterials[m]);
						if (rend.sharedMaterials[m].HasProperty("_MainTex") && rend.sharedMaterials[m].mainTexture != null) 
						{
							AddTexture(rend.sharedMaterials[m].mainTexture);
						} 
						else 
						{
#if TRACE_ASSET_MANAGER
							sb.Append("WARNING: " + rend.sharedMaterials[m].name + " has no texture, ");
#endif
						}
					}
				} 
			} 


			// Fill Textures list
			LgMaterialHolder[] list3b = GameObject.FindObjectsOfType(typeof(LgMaterialHolder)) as LgMaterialHolder[];
			for (int i = 0 ; i < list3b.Length; i++) 
			{
#if TRACE_ASSET_MANAGER
				sb.Append("Texture: " + list3b[i].name + ", ");
#endif
				for (int j = 0; j < list3b[i].textures.Length; ++j) 
				{
					if (list3b[i].textures[j] != null) 
					{
						AddTexture(list3b[i].textures[j]);
					}
				}
			}
			
#if TRACE_ASSET_MANAGER
			Debug.Log(sb.ToString());
#endif
		}
		
		public void AddMaterial(Material mat) 
		{
			LgBaseClass.DebugAssert(mat != null, "dont pass null materials!");
			if (mat != null) 
			{
				if (Materials.ContainsKey(mat.name)) 
				{
					if (mat == Materials[mat.name]) 
					{
						// Already in dictionary
					} 
					else
					{
						// Add to Ambiguous Materials
						if (AmbiguousMaterials.ContainsKey(mat.name) == false)
						{
							AmbiguousMaterials.Add(mat.name, mat);
						}
					}
				}
				else
				{			
					Materials.Add(mat.name, mat);
				}
			}
		}

		public void AddTexture(Texture tex)
		{
			LgBaseClass.DebugAssert(tex != null, "dont pass null textures!");
			
			if (tex != null) 
			{
				if (Textures.ContainsKey(tex.name)) 
				{
					if (tex == Textures[tex.name]) 
					{
					} 
					else 
					{
						// Add to Ambiguous Textures
						if (AmbiguousTextures.ContainsKey(tex.name) == false)
						{
							AmbiguousTextures.Add(tex.name, tex);
						}
					}
				}
				else
				{			
					Textures.Add(tex.name, tex);
				}
			}
		}

		void RefreshAll()
		{
			RefreshTexturesAndMaterials();
		}

		#endregion private functions

		public override void DoOnApplicationLoadAdditiveScene()
		{
			RefreshAll();
		}
		
		public override void DoOnApplicationLoadScene() 
		{
			RefreshAll();
		}
	
		public override void DoOnApplicationUnloadScene() 
		{
			Materials.Clear();
			AmbiguousMaterials.Clear();
			AmbiguousTextures.Clear();
			Textures.Clear();
		}
	}
}
