using UnityEngine;

/// <summary>
/// Turns a moving object about Z so it faces its travel in the X/Y plane, keeping its starting X
/// and Y rotation.
/// </summary>
public class SwArrowHelper : MonoBehaviour
{
	private Vector3 initialRot;
	private bool hasSetRotation = false;
	private Vector3 lastPos;
	private Vector3 myPos;

	public SwArrowHelper()
	{
	}

	void Start()
	{
		myPos = lastPos = this.transform.position;
		initialRot = this.transform.rotation.eulerAngles;
		hasSetRotation = false;
	}

	void FixedUpdate()
	{
		myPos = this.transform.position;
		// Skipped when the object has not moved, because a zero trajectory has no direction to
		// face.
		if(myPos != lastPos)
		{
			SetRotation(lastPos, myPos);
			lastPos = myPos;
		}
	}

	/// <summary>
	/// The angle is measured from +X and is positive when travel points toward -Y. For example,
	/// motion along (0, -1) gives +90 and motion along (0, 1) gives -90.
	/// </summary>
	public void SetRotation(Vector3 initPoint, Vector3 targetPoint)
	{
		Vector3 trajectory = targetPoint - initPoint;
		trajectory.Normalize();
	
		// Calculate angle in between zero-vector (positive X) and trajectory
		float leastSignificantAngle = Vector3.Angle(trajectory, new Vector3(1.0f, 0.0f, 0.0f));

		// Get a normal vector for the trajectory, perpendicular to it, to determine if it's positive or negative
		float anglesign = (Vector3.Dot(trajectory, new Vector3(0.0f, -1.0f, 0.0f)) >= 0.0f) ? 1.0f : -1.0f; 
		
		float signedAngle = anglesign * leastSignificantAngle;
		this.transform.eulerAngles = new Vector3(initialRot.x, initialRot.y, signedAngle);
	}
}
