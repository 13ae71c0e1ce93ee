using UnityEngine;

public class DmObjectPulse
{	// could be attached to a script component, but better to apply the pulse manually to objects in a list (from the star manager)
	private GameObject objectToPulse;
	
	private MeshRenderer thisRenderer;
	private SkinnedMeshRenderer thisSkinnedRenderer;
	
	private Material thisMat;
	private float minFadeAmount;
	private float maxFadeAmount;
	private float timeOffset;
	
	private float deltaTime;
	private float targetAlpha;
	private float thisAlpha;
	private float fadeTime;
	private Color thisColor;
	
	public DmObjectPulse(GameObject objToPulse, float minFade, float maxFade, float offset, float pulseTime)
	{	// constuctor
		objectToPulse = objToPulse;
		
		minFadeAmount = minFade;
		maxFadeAmount = maxFade;
		timeOffset = offset;
		
		// Prefers a MeshRenderer and falls back to a SkinnedMeshRenderer; with neither, thisMat
		// cannot be set and the GetColor call below throws after the error is logged.
		if (objectToPulse.GetComponent<MeshRenderer>() != null)
		{
			thisRenderer = objectToPulse.GetComponent<MeshRenderer>();
			thisMat = thisRenderer.material;

		}
		else
		{
			thisSkinnedRenderer = objectToPulse.GetComponent<SkinnedMeshRenderer>();
			thisMat = thisSkinnedRenderer.material;
		}
		
		if (thisRenderer == null && thisSkinnedRenderer == null)
		{
			Debug.LogError("No renderer found on object : " + objectToPulse.name + " - Make sure it has a renderer.");
		}
		
		fadeTime = pulseTime;
		
		thisColor = thisMat.GetColor("_Color");
		// Start alpha sits just under minFadeAmount; only rgb are kept once Update runs.
		thisColor = new Color(thisMat.GetColor("_Color").r, thisMat.GetColor("_Color").g, thisMat.GetColor("_Color").b, minFadeAmount-.001f);
	}
	
	public void Update()
	{	// easy placement update function instead of adding to the local Update block - could also inline inside function
		
		float range = (minFadeAmount-maxFadeAmount); 
		
		deltaTime = deltaTime + Time.deltaTime;	

		// t is seconds divided by fadeTime, so it reaches 1 after fadeTime seconds.
		float t = ( (deltaTime ) / fadeTime );

		// get the range of fade as a percentage......
		if (t >= 1f) {
			// Mirrors t downward. With fadeTime 2, t rises to 1 after 2 s, then falls and reaches
			// 0 after 4 s, where the cycle restarts.
			t = 2f - t;
		} 
		
		if (t <= 0) {
			t = 0;
			deltaTime = 0;
		}
		
		// The alpha moves from minFadeAmount to maxFadeAmount on a 0-255 scale; for example t 1
		// with max 255 gives alpha 1, and t 0 with min 51 gives 0.2.
		t = (minFadeAmount - t * range) / 255f;
		
     	thisColor = new Color(thisColor.r, thisColor.g, thisColor.b,  t ); 

		thisMat.SetColor("_Color", thisColor );
	}
}
