/*
 * Plain holder of strings describing an accessor left open between Start and Stop, as reported by
 * debugGetFirstOpenAccessor.
 */
namespace EvbeNia.DataManagement
{
	public class LgRuntimeDebugAccessorInfo
	{
		public string InstanceName, InstanceIndex, GroupName, caller;

		/// <summary>
		/// The second argument is the caller recorded by Start, not the index.
		/// </summary>
		public LgRuntimeDebugAccessorInfo(string instanceName, string caller, string instanceIndex, string groupName)
		{
			this.InstanceName = instanceName;
			this.InstanceIndex = instanceIndex;
			this.GroupName = groupName;
			this.caller = caller;
		}
	}
}
