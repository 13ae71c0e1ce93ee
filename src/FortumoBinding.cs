using UnityEngine;


public class FortumoBinding
{
#if UNITY_ANDROID
	private static AndroidJavaObject _plugin;


	static FortumoBinding()
	{
		if( Application.platform != RuntimePlatform.Android )
			return;

		using( var pluginClass = new AndroidJavaClass( "com.Leviathan.Fortumo.LgFortumoPlugin" ) )
			_plugin = pluginClass.CallStatic<AndroidJavaObject>( "instance" );
	}

	public static void init( string serviceId, string appSecret )
	{
		if( Application.platform != RuntimePlatform.Android )
			return;

		_plugin.Call( "init", serviceId, appSecret );
	}


	public static void purchaseProduct( string productId )
	{
		if( Application.platform != RuntimePlatform.Android )
			return;

		_plugin.Call( "purchaseProduct", productId );
	}
#endif

}
