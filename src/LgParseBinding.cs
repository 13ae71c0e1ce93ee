/*
 * Exposes a Java Android plugin for Parse and Facebook calls to C# as static methods. The static
 * constructor fetches the plugin's object from its static "instance" method once, before any
 * method here first runs. Every method logs and forwards its arguments to a static Java method by
 * name. Only isFacebookLinkeWithParse returns a value; results such as the user JSON or query data
 * come back outside this class.
 */
using UnityEngine;

public class LgParseBinding
{
	private static AndroidJavaObject _lgNativePlugin;

	// Static Constructor
	static LgParseBinding()
	{
		Debug.Log("Static CTor in LgParseBinding.");
		// The using block disposes the class handle after the call; only the returned object is
		// kept.
		using(AndroidJavaClass pluginClass = new AndroidJavaClass("com.Leviathan.LgParse.LgParseBinding"))
		{
			_lgNativePlugin = pluginClass.CallStatic<AndroidJavaObject>("instance");
		}
	}
	// init
	public static void init(string appId, string clientId, string facebookAppId)
	{
		Debug.Log("init called in LgParseBinding.");
		// Each call here invokes a static Java method by name on the plugin object's class.
		_lgNativePlugin.CallStatic("initParse", appId, clientId, facebookAppId);
	}
	// login
	public static void loginParse(string permissions, bool linkWithParse)
	{
		Debug.Log("login called in LgParseBinding.");
		_lgNativePlugin.CallStatic("loginParse", permissions, linkWithParse);
	}

	public static void loginParse(string[] permissions, bool linkWithParse)
	{
		Debug.Log("login called in LgParseBinding.");
		// Joins the permissions with '#', so {"email", "user_friends"} becomes
		// "email#user_friends".
		_lgNativePlugin.CallStatic("loginParse", string.Join("#", permissions), linkWithParse);
	}
	// registerForPush
	public static void registerParseForPush()
	{
		Debug.Log("registerParseForPush called in LgParseBinding");
		_lgNativePlugin.CallStatic("registerForPush");
	}
	// finalizeRegistration
	public static void finalizeRegistration(string channels)
	{
		Debug.Log("finalizeRegistration called in LgParseBinding");
		_lgNativePlugin.CallStatic("finalizeRegistration", channels);		
	}
	// isFacebookLinkedWithParse()
	public static bool isFacebookLinkeWithParse()
	{
		bool bResult = false;

		Debug.Log("isFacebookLinkedWithParse called in LgParseBinding");
		// The Java bool is returned as is, after being logged.
		bResult = _lgNativePlugin.CallStatic<bool>("isFacebookLinkedWithParse");

		Debug.Log("isFacebookLinkeWithParse in LgParseBinding returning : " + bResult);
		return bResult;
	}
	// saveUserJSONObject(string json)
	public static void saveUserJSONObject(string json)
	{
		Debug.Log("saveUserJSONObject called in LgParseBinding");
		// Calls the Java method "saveDefaultUserJSONObject", whose name differs from this
		// method's.
		_lgNativePlugin.CallStatic("saveDefaultUserJSONObject", json);		
	}
	// getUserJSONObject()
	public static void getUserJSONObject()
	{
		Debug.Log("getUserJSONObject called in LgParseBinding");
		// Returns nothing; this only asks the Java side for the object.
		_lgNativePlugin.CallStatic("getDefaultUserJSONObject");		
	}
	// queryParse(string className, string constraints, int limit)	
	public static void queryParse(string className, string constraints, int limit)
	{
		Debug.Log("queryParse called in LgParseBinding");
		// A null constraints string becomes an empty one before the Java call.
		if(constraints == null)
		{
			constraints = string.Empty;
		}
		_lgNativePlugin.CallStatic("QueryParse", className, constraints, limit);
	}

	//Post to Facebook without prompts
	// in LgParseBinding.cs
	public static void postMessageWithImageAndLinkUsingParse(string message, string link, string linkName, 
	                                                         string linkToImage, string caption)
	{
		Debug.Log("postMessageWithImageAndLinkUsingParse called in LgParseBinding. message : " + message
		          + " link : " + link + " linkName : " + linkName);
		// Forwards link, linkName, linkToImage and message in that order; caption is accepted but
		// not passed on.
		_lgNativePlugin.CallStatic("postMessageWithImageAndLinkUsingParse",
		                           link, linkName, linkToImage, message);
	}
}
