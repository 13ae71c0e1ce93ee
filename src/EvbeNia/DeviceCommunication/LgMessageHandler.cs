using UnityEngine;

namespace EvbeNia.DeviceCommunication
{
	/// <summary>
	/// LgMessageHandler.cs
	/// Inherit from this to get IMessageHandler functionality
	/// From DoMessageEvent(string message) - For getting external messages back into our engine
	/// </summary>
	public class LgMessageHandler : LgManager, IMessageHandler
	{
		/// <summary>
		/// Single global instance. The constructor asserts no earlier one exists, and DoDestroy
		/// clears it so a new one can be made.
		/// </summary>
		public static LgMessageHandler onlyInstance = null;
		public LgMessageHandler() :
			base("LgMessageHandler")
		{
			DebugAssert( onlyInstance == null, "Multiple LgMessageHandler instances not supported!" );
			onlyInstance = this;
		}

		public static bool debugOutput = true;

		//Don't need to override Update/LateUpdate/Destroy because our base class does
		// everything we need.

		public override void DoDestroy()
		{
			onlyInstance = null;
			base.DoDestroy();
		}

		public void DoMessageEvent( string message )
		{
			// Each registered listener must implement IMessageHandler, or the cast below throws.
			object[] listeners = eventListeners.GetElementArray();
			for( int i = 0, length = listeners.Length; i < length; ++i )
			{
				IMessageHandler listener = (IMessageHandler) listeners[i];
				// Listeners receive the message in list order, and every listener gets the same
				// string.
				listener.DoMessageEvent(message);
			}
		}    
	}
}
