using System;
using UnityEngine;

using EvbeNia;

// Good Fortumo in app billing guide: http://www.fortumo.com/sdk/integrate/unity

public class FortumoManager : MonoBehaviour
{
#if UNITY_ANDROID
	#region public static events 

	public static event Action<string> purchaseSucceededEvent;
	public static event Action<string> purchaseCancelledEvent;
	public static event Action<string> purchasePendingEvent;
	public static event Action<string> purchaseFailedEvent;
	public static event Action<bool> initializedEvent;

	#endregion

	private void Awake()
	{
		// sets the gameobject name to class name for better identification
		this.gameObject.name = this.GetType().ToString();
		
		DontDestroyOnLoad( this );
	}


	public void initialized( string success )
	{
		LgBaseClass.DebugLog( "In initialize: " + success);
		if( initializedEvent != null )
			initializedEvent( success == "1" ? true : false );
	}
	
	
	public void purchaseSucceeded( string productId )
	{
		LgBaseClass.DebugLog( "In purchaseSucceeded");
		if( purchaseSucceededEvent != null )
			purchaseSucceededEvent( productId );
	}
	
	
	public void purchaseCancelled( string productId )
	{
		LgBaseClass.DebugLog( "In purchaseCancelled");
		if( purchaseCancelledEvent != null )
			purchaseCancelledEvent( productId );
	}
	
	
	public void purchasePending( string productId )
	{
		LgBaseClass.DebugLog( "In purchasePending");
		if( purchasePendingEvent != null )
			purchasePendingEvent( productId );
	}
	
	
	public void purchaseFailed( string productId )
	{
		LgBaseClass.DebugLog( "In purchaseFailed");
		if( purchaseFailedEvent != null )
			purchaseFailedEvent( productId );
	}
#endif
}
