/*
 * The static constructor fetches a native Android plugin instance once, before the first use of
 * the class; init only logs and does not pass its key on.
 */
using UnityEngine;

namespace lgUnityCommons
{
	public class LgPulseBinding
	{
		private static AndroidJavaObject _lgNativePlugin;


		static LgPulseBinding()
		{
			Debug.Log( "Static CTor in LgPulseBinding." );
			using( var pluginClass = new AndroidJavaClass( "com.Leviathan.LgPulse.LgPulseBinding" ) )
				_lgNativePlugin = pluginClass.CallStatic<AndroidJavaObject>( "instance" );
		}

		public static void init( string pulsePlayAppKey )
		{
			Debug.Log( "init called in LgPulseBinding." );
		}
	}
}
