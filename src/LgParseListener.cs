using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

using EvbeNia;

/// <summary>
/// Receives the messages the Java plugin (the one LgParseBinding calls) sends to the
/// GameObject "LgParseListener" and raises them as events. Each message is named after its event
/// without the "Event" suffix and carries one string: JSON for initSuccess, loginSuccess and
/// jsonGetSuccess, the raw reply JSON for querySuccess, the error text for postMessageFailed, and
/// nothing that is read for the rest.
/// </summary>
public class LgParseListener : MonoBehaviour
{
	#region public static events

	public static event Action initFailedEvent;
	public static event Action<Hashtable> initSuccessEvent;
	public static event Action loginFailedEvent;
	public static event Action<Dictionary<string, string>> loginSuccessEvent;
	public static event Action registerFailedEvent;
	public static event Action registerSuccessEvent;
	public static event Action jsonSaveFailedEvent;
	public static event Action jsonSaveSuccessEvent;
	public static event Action jsonGetFailedEvent;
	public static event Action<Hashtable> jsonGetSuccessEvent;
	public static event Action<string> postMessageFailedEvent;
	public static event Action postMessageSuccessEvent;
	public static event Action queryFailedEvent;
	public static event Action<string> querySuccessEvent;

	#endregion

	/// <summary>
	/// The payload is a JSON object with "objectId" and "sessionToken".
	/// </summary>
	public void initSuccess( string json )
	{
		LgBaseClass.DebugLog( "In initSuccess: " + json );
		if( initSuccessEvent != null )
			initSuccessEvent( JSON.JsonDecode( json ) as Hashtable );
	}

	public void initFailed( string error )
	{
		LgBaseClass.DebugLog( "In initFailed: " + error );
		if( initFailedEvent != null )
			initFailedEvent();
	}

	/// <summary>
	/// The payload is a JSON object: "accessToken", "fromEpochExpiration" (seconds since
	/// 1970-01-01 UTC), and, when the Facebook user is linked with a Parse user, "linkedWithParse"
	/// and "objectId". Every value is handed on as text.
	/// </summary>
	public void loginSuccess( string json )
	{
		LgBaseClass.DebugLog( "In loginSuccess" );
		Dictionary<string, string> param = new Dictionary<string, string>();
		Hashtable hash = JSON.JsonDecode( json ) as Hashtable;
		if( hash != null )
		{
			foreach( DictionaryEntry entry in hash )
			{
				param[entry.Key.ToString()] = Convert.ToString( entry.Value, CultureInfo.InvariantCulture );
			}
		}
		if( loginSuccessEvent != null )
			loginSuccessEvent( param );
	}

	public void loginFailed( string error )
	{
		LgBaseClass.DebugLog( "In loginFailed: " + error );
		if( loginFailedEvent != null )
			loginFailedEvent();
	}

	public void registerSuccess( string empty )
	{
		LgBaseClass.DebugLog( "In registerSuccess" );
		if( registerSuccessEvent != null )
			registerSuccessEvent();
	}

	public void registerFailed( string error )
	{
		LgBaseClass.DebugLog( "In registerFailed: " + error );
		if( registerFailedEvent != null )
			registerFailedEvent();
	}

	public void jsonSaveSuccess( string empty )
	{
		LgBaseClass.DebugLog( "In jsonSaveSuccess" );
		if( jsonSaveSuccessEvent != null )
			jsonSaveSuccessEvent();
	}

	public void jsonSaveFailed( string error )
	{
		LgBaseClass.DebugLog( "In jsonSaveFailed: " + error );
		if( jsonSaveFailedEvent != null )
			jsonSaveFailedEvent();
	}

	/// <summary>
	/// The payload is the user's JSON object.
	/// </summary>
	public void jsonGetSuccess( string json )
	{
		LgBaseClass.DebugLog( "In jsonGetSuccess" );
		if( jsonGetSuccessEvent != null )
			jsonGetSuccessEvent( JSON.JsonDecode( json ) as Hashtable );
	}

	public void jsonGetFailed( string error )
	{
		LgBaseClass.DebugLog( "In jsonGetFailed: " + error );
		if( jsonGetFailedEvent != null )
			jsonGetFailedEvent();
	}

	public void postMessageSuccess( string empty )
	{
		LgBaseClass.DebugLog( "In postMessageSuccess" );
		if( postMessageSuccessEvent != null )
			postMessageSuccessEvent();
	}

	public void postMessageFailed( string error )
	{
		LgBaseClass.DebugLog( "In postMessageFailed: " + error );
		if( postMessageFailedEvent != null )
			postMessageFailedEvent( error );
	}

	/// <summary>
	/// The payload is the query's reply as JSON text; the FSM decodes it.
	/// </summary>
	public void querySuccess( string json )
	{
		LgBaseClass.DebugLog( "In querySuccess" );
		if( querySuccessEvent != null )
			querySuccessEvent( json );
	}

	public void queryFailed( string error )
	{
		LgBaseClass.DebugLog( "In queryFailed: " + error );
		if( queryFailedEvent != null )
			queryFailedEvent();
	}
}
