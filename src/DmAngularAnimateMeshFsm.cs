/*
 * Spins a mesh's texture coordinates around the UV centre (0.5, 0.5) while the main state runs.
 * Each update turns the mesh's current UVs by a small angle, so the rotation builds up frame by
 * frame.
 */
using UnityEngine;
using EvbeNia.FsmManagement;

/// <summary>
/// An FSM to animate meshes in a circular motion (i.e. wheel textures)
/// </summary>
public class DmAngularAnimateMeshFsm : LgFsm
{
	MainState mainState;
	float time;
	Vector2[] originalUvs;
	GameObject thisGameObj;
	MeshFilter thisFilter;
	float directionModifier;
	float angleRotPerSec;
	int counter;

	public DmAngularAnimateMeshFsm (GameObject thisObj, bool animateClockwise, float timeForFullCycle) : base("LgAngularAnimateMeshFsmFsm")
	{
		time = 0.0f;
		// Degrees per second; a 2 s cycle gives 180, about 3 degrees per frame at 60 fps.
		angleRotPerSec = 360.0f / timeForFullCycle;
		directionModifier = -1.0f;
		if (animateClockwise)
			directionModifier = 1.0f;
		thisGameObj = thisObj;
		thisFilter = thisGameObj.GetComponent<MeshFilter>();
		originalUvs = (Vector2[])thisFilter.mesh.uv.Clone ();

		mainState = new MainState (this);
	}

	public override void Start()
	{
		base.Start();
		SwapState(mainState);
	}

	public override void Stop()
	{
		base.Stop();
	}

	/// <summary>
	/// Main state for animated texture.
	/// </summary>
	private class MainState : LgFsmState
	{
		protected DmAngularAnimateMeshFsm mainFsm;
		public MainState(LgFsm parent) : base(parent)
		{
			mainFsm = (DmAngularAnimateMeshFsm)parent;
		}
		
		public override void DoUpdate()
		{
			
			// Shifted by -0.5 below, rotated about z, then moved back: a UV at (1, 0.5) turned 90
			// degrees lands at (0.5, 1).
			Matrix4x4 matrix = Matrix4x4.TRS(
				new Vector3(0.5f, 0.5f, 0), 
				Quaternion.Euler(0, 0, mainFsm.directionModifier * GetDeltaTime () * mainFsm.angleRotPerSec),
				new Vector3(1, 1, 1));

			Vector2[] uvs = (Vector2[])mainFsm.thisFilter.mesh.uv.Clone();
			for (int i = 0; i < mainFsm.originalUvs.Length; i++)
			{
				Vector3 vec = (Vector3)uvs[i];
				vec += new Vector3(-0.5f, -0.5f, 0);
				vec = matrix.MultiplyPoint3x4(vec);
				uvs[i] = (Vector2)vec;
			}
			// Mesh.uv returns a copy, so the array must be assigned back for the change to show.
			mainFsm.thisFilter.mesh.uv = uvs; 

		}
	}
}
