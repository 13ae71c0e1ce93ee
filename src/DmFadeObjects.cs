/*
 * Fades a GameObject's MeshRenderer material alpha in, holds it, then fades it out, with the
 * caller stepping each phase once per frame. DoFadeIn, DoIdle and DoFadeOut share one elapsed-time
 * counter, and each returns true when its phase ends. DoFadeIn and DoIdle call Reset when they
 * finish, so the next phase starts timing from zero.
 */
using UnityEngine;

/// <summary>
/// Fade in or out an object
/// </summary>
public class DmFadeObjects
{
    GameObject thisObj;
	float fadeInTime, fadeOutTime, idleTime;
	float deltaTime;
	float fadeFasterMod;
	
	bool bFadeIn;
	
	bool doOnce, doIdleOnce;
	
	public DmFadeObjects(GameObject obj, float fInTime, float fOutTime, float iTime)
	{	// constructor
		thisObj = obj;
		fadeInTime = fInTime;
		fadeOutTime = fOutTime;
		idleTime = iTime;
		deltaTime = 0f;
		fadeFasterMod = 1f;
		
		bFadeIn = true;
		doOnce = false;
		doIdleOnce = false;
	}
	
	public bool DoFadeIn()
	{	// returns true if done
		
		if (doOnce)
		{
			return true;
		}
		
		bool returnValue = false;
		
		deltaTime = deltaTime + Time.deltaTime;	

		float startAlpha = 1f;
		float fadeTime = (float)fadeInTime * fadeFasterMod;

        // t passes 1 once elapsed time exceeds fadeTime, and Mathf.Lerp clamps it, so alpha lands
        // exactly on 1 and the next call takes the finished branch; with fadeInTime 2, one second
        // gives alpha 0.5.
        float t = (deltaTime) / fadeTime;
		
		if (thisObj.GetComponent<MeshRenderer>().material.color.a == startAlpha)
		{
			if (!doOnce)
			{
				doOnce = true;
				Reset();
			}
			
			return true;
		}

	   	thisObj.GetComponent<MeshRenderer>().material.color = new Color(thisObj.GetComponent<MeshRenderer>().material.color.r, thisObj.GetComponent<MeshRenderer>().material.color.g, thisObj.GetComponent<MeshRenderer>().material.color.b, Mathf.Lerp(0, startAlpha, t)); 
		
		return returnValue;
	}
	
	public bool DoFadeOut()
	{	// returns true if done
		bool returnValue = false;
		
		deltaTime = deltaTime + Time.deltaTime;	

		// fade to 0f
		float endAlpha = 0f;
		float fadeTime = (float)fadeOutTime * fadeFasterMod;

        float t = (deltaTime) / fadeTime;
		
		// The exact comparison holds because Lerp clamps t at 1 and returns endAlpha exactly.
		if (thisObj.GetComponent<MeshRenderer>().material.color.a == endAlpha)
		{
			return true;
		}

     	thisObj.GetComponent<MeshRenderer>().material.color = new Color(thisObj.GetComponent<MeshRenderer>().material.color.r, thisObj.GetComponent<MeshRenderer>().material.color.g, thisObj.GetComponent<MeshRenderer>().material.color.b, Mathf.Lerp(1f, endAlpha, t)); 
		
		return returnValue;		
	}
	
	public void FadeFaster()
	{
		// This shortens both fades to a tenth, so 2 s becomes 0.2 s, and DoIdle ends the hold on
		// its next call.
		fadeFasterMod = .1f;
	}
	
	public bool DoIdle()
	{
		if (doIdleOnce)
		{
			fadeFasterMod = 1f;
			
			return true;
		}
		
		bool returnValue = false;
		
		deltaTime = deltaTime + Time.deltaTime;	
		
		if ( (deltaTime >= idleTime) || (fadeFasterMod < 1f) )
		{	// do once
			doIdleOnce = true;
			
			Reset();
			
			returnValue = true;
		}
		
		return returnValue;
	}
	
	public void SetFadeInFlag()
	{
		bFadeIn = false;
	}
	
	public void Reset()
	{	// set back to initial values.
		fadeFasterMod = 1f;
		deltaTime = 0f;
	}
	
	public bool GetBFadeIn()
	{
		return bFadeIn;	
	}
}
