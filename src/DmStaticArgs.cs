/*
 * Holds process-wide static settings and two helpers. LoadLevel records panel scenes in
 * PlayerPrefs, checks user flags and falls back to a backup scene when the named one cannot be
 * streamed, then picks one of four LgCore load calls. CheckPlatform matches a platform string
 * against the configured distribution portal.
 */
using EvbeNia;
using EvbeNia.Brariren;
using UnityEngine;

public class DmStaticArgs
{
	public const string SERIALIZED_DATA_FILE_NAME = "SerializedData";
	
	public static AssetBundle[] bundles = new AssetBundle[0];
	public static bool InitializedAssets = false;
	
	public static string DefaultParseData64;
	
	public static string PRODUCT_NAME;
	public static string PROMO_PAGE;
	public static string FB_POST_ICON;
	public static string FB_POST_MESSAGE;
	public static string FB_POST_TITLE;
	public static string FB_PRODUCT_PAGE;
	
	// Level management.
	public static void LoadLevel( string name, string backupScene = "", bool additive = false, bool asynch = false, bool isPanel = false )
	{
		LgBaseClass.DebugLogWarning( "LoadLevel called in DmStaticArgs with scene name : " + name );
		
		// Default assignment
		string sceneName = name;
		
		// Contains is case-sensitive, so a lowercase "panel" name is only recorded when isPanel is
		// true.
		if( sceneName.Contains("Panel") || isPanel )
		{
			PlayerPrefs.SetString( "PanelToLoad", sceneName );
		}
		
		DmUserFlagsData.CheckUserFlagsForScene( sceneName );
		
		// Change assignment if it is safe to load
		if( Application.CanStreamedLevelBeLoaded( name ) )
		{
			sceneName = name;
		}
		else
		{
			LgBaseClass.DebugLogWarning( "Scene cannot be loaded : " + name );
			// The PlayerPrefs record and flag check above use the requested name, not this
			// fallback.
			sceneName = backupScene;
		}
		
		// When both additive and asynch are set, the combined call wins; with both false, a plain
		// load runs.
		if( additive && asynch )
		{
			LgCore.LoadLevelAdditiveAsynch( sceneName );
		}
		else if( additive )
		{
			LgCore.LoadLevelAdditive( sceneName );
		}
		else if( asynch )
		{
			LgCore.LoadLevelAsynch( sceneName );
		}
		else
		{
			LgCore.LoadLevel( sceneName );
		}
	}
	
	// Platform portal checks
	public static bool CheckPlatform( string platform )
	{
		bool isACompat = false;
		
		// A portal without a case here leaves the result false for every platform string, and
		// Equals is case-sensitive, so "android" never matches.
		switch( LgCore.EngineParams.DistributionPortal )
		{
		case EvbeNiaParams.DistributionPortals.Amazon:
		{
			if( platform.Equals( "Android" ) ||
			   platform.Equals( "Amazon" ) )
			{
				isACompat = true;
			}
		}
			break;
		case EvbeNiaParams.DistributionPortals.Apple:
		{
			if( platform.Equals( "Apple" ) )
			{
				isACompat = true;
			}
		}
			break;
		case EvbeNiaParams.DistributionPortals.Google:
		{
			if( platform.Equals( "Android" ) ||
			   platform.Equals( "Google" ) )
			{
				isACompat = true;
			}
		}
			break;
		case EvbeNiaParams.DistributionPortals.Nvidia:
		{
			if( platform.Equals( "Android" ) ||
			   platform.Equals( "Nvidia" ) )
			{
				isACompat = true;
			}
		}
			break;
		}
		
		return isACompat;
	}
};
