using UnityEngine;



/// <summary>
/// Keeps its own copy of a four-corner quad's UVs and vertices and writes them back to the mesh on
/// Update. Corner order is 0 bottom-left, 1 bottom-right, 2 top-left, 3 top-right.
/// </summary>
public class DmAnimateVertsAndUvs
{
	// These will almost always be the same.
	Vector2[] originalUvs;
	Vector3[] originalVerts;	
	GameObject thisGameObj;
	MeshFilter thisFilter;
	
	// if any of the below be different, then do the following on update
	private Vector2 bottomRightUV;
	private Vector2 bottomLeftUV;
	private Vector2 topRightUV;
	private Vector2 topLeftUV;
	
	// verts need updating too!
	private Vector3 bottomRightVerts;
	private Vector3 bottomLeftVerts;
	private Vector3 topRightVerts;
	private Vector3 topLeftVerts;
	
	public DmAnimateVertsAndUvs(GameObject thisObj)
	{	// constuctor
		thisGameObj = thisObj;
		// The object needs a MeshFilter whose mesh has at least four vertices and four UVs, or the
		// indexing below fails.
		thisFilter = (MeshFilter)thisGameObj.GetComponent(typeof(MeshFilter));
		
		// Get the original
		originalUvs = (Vector2[])thisFilter.mesh.uv.Clone();
		originalVerts = (Vector3[])thisFilter.mesh.vertices.Clone();

		bottomLeftUV = originalUvs[0];
		bottomRightUV = originalUvs[1];
		topLeftUV = originalUvs[2];
		topRightUV = originalUvs[3];
		
		bottomLeftVerts = originalVerts[0];
		bottomRightVerts = originalVerts[1];
		topLeftVerts = originalVerts[2];
		topRightVerts = originalVerts[3];
	}
	
	public void Update()
	{	// Update the new UVs.
		
		// Mesh arrays are returned as copies, so changes only land when the whole array is
		// assigned back.
		Vector2[] tempUvs = thisFilter.mesh.uv;
		
		tempUvs[0] = bottomLeftUV;
		tempUvs[1] = bottomRightUV;
		tempUvs[2] = topLeftUV;
		tempUvs[3] = topRightUV;
		
		// Assigning UVs before vertices keeps the arrays the same length; a corner set only takes
		// effect when Update runs.
		thisFilter.mesh.uv = tempUvs;	

		Vector3[] tempVerts = thisFilter.mesh.vertices;
		
		tempVerts[0] = bottomLeftVerts;
		tempVerts[1] = bottomRightVerts;
		tempVerts[2] = topLeftVerts;
		tempVerts[3] = topRightVerts;
		
		thisFilter.mesh.vertices = tempVerts;	
	}
	
	public void SetBottomRight(Vector2 newUVs, Vector3 newVerts)
	{	
		// Vector2 is a struct, so Set changes this field alone and never the caller's value.
		bottomRightUV.Set(newUVs.x, newUVs.y);
		bottomRightVerts = newVerts;
	}
	
	public void SetTopRight(Vector2 newUVs, Vector3 newVerts)
	{	
		topRightUV.Set(newUVs.x, newUVs.y);
		topRightVerts = newVerts;
	}	
	
	public void SetBottomLeft(Vector2 newUVs, Vector3 newVerts)
	{	
		bottomLeftUV.Set(newUVs.x, newUVs.y);
		bottomLeftVerts = newVerts;
	}
	
	public void SetTopLeft(Vector2 newUVs, Vector3 newVerts)
	{	
		topLeftUV.Set(newUVs.x, newUVs.y);
		topLeftVerts = newVerts;
	}
	
	public void ResetValues()
	{	// reset to defaults.
		// Defaults describe a unit quad centred on the origin, with UV (0,0) at bottom-left and
		// (1,1) at top-right.
		bottomRightUV = new Vector2(1f, 0f);
		bottomRightVerts = new Vector3(0.5f, -0.5f, 0f);

		topRightUV = new Vector2(1f, 1f);
		topRightVerts = new Vector3(0.5f, 0.5f, 0f);

		bottomLeftUV = new Vector2(0f, 0f);
		bottomLeftVerts = new Vector3(-0.5f, -0.5f, 0f);
		
		topLeftUV = new Vector2(0f, 1f);
		topLeftVerts = new Vector3(-0.5f, 0.5f, 0f);		
	}
	
	public void StackUVSBottom()
	{	// stretch verts and make uv start and end at the mid-point of the vertical UV axis.
		
		// set the UVs
		SetBottomLeft(new Vector2(1f, 0f), new Vector3((float)Screen.width, 0f, 0f));	
		SetBottomRight(new Vector2(1f, 0f), new Vector3((float)Screen.width, 0f, 0f));
		SetTopLeft(new Vector2(1f, 0f), new Vector3((float)Screen.width, 0f, 0f));	
		SetTopRight(new Vector2(1f, 0f), new Vector3((float)Screen.width, 0f, 0f));
			
		Update();	
	}
	
	public void StackUVSTop()
	{	// stretch verts and make uv start and end at the mid-point of the vertical UV axis.
		
		// set the UVs
		SetBottomLeft(new Vector2(1f, 1f), new Vector3((float)Screen.width, (float)Screen.height, 0f));	
		SetBottomRight(new Vector2(1f, 1f), new Vector3((float)Screen.width, (float)Screen.height, 0f));
		SetTopLeft(new Vector2(1f, 1f), new Vector3((float)Screen.width, (float)Screen.height, 0f));	
		SetTopRight(new Vector2(1f, 1f), new Vector3((float)Screen.width, (float)Screen.height, 0f));
			
		Update();	
	}
	
	public void StackUVSRight()
	{	// stretch verts and make uv start and end at the mid-point of the vertical UV axis.
		
		// set the UVs
		SetBottomLeft(new Vector2(0f, 0f), new Vector3((float)Screen.width, 0f, 0f));	
		SetBottomRight(new Vector2(1f, 0f), new Vector3((float)Screen.width, 0f, 0f));
		SetTopLeft(new Vector2(0f, 1f), new Vector3((float)Screen.width, (float)Screen.height, 0f));	
		SetTopRight(new Vector2(1f, 1f), new Vector3((float)Screen.width, (float)Screen.height, 0f));
			
		Update();	
	}
}
