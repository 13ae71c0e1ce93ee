// Defined here so that the forwarding call below is kept; whether a LgDebug.DebugAssert call
// exists at all is still decided by the calling file, as with LgBaseClass.DebugAssert.
#define ENABLE_ASSERTS

using System.Diagnostics;
using EvbeNia;


/// <summary>
/// Global short names for the debug statics of EvbeNia.LgBaseClass, for classes outside the
/// engine's namespace that do not derive from it.
/// </summary>
public static class LgDebug
{
	/// <summary>
	/// Same as LgBaseClass.DebugAssert: calls vanish (condition not evaluated) unless the calling
	/// file defines ENABLE_ASSERTS; a false condition throws through LgCore.DebugAssert.
	/// </summary>
	[Conditional("ENABLE_ASSERTS")]
	public static void DebugAssert(bool condition, string message)
	{
		LgBaseClass.DebugAssert(condition, message);
	}

	public static void DebugLogWarning(string message)
	{
		LgBaseClass.DebugLogWarning(message);
	}
}
