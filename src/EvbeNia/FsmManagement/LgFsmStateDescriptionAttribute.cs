using System;


namespace EvbeNia.FsmManagement
{
	/// <summary>
	/// Documents an FSM state class: what it does, where it goes next, how to drive it, and its id.
	/// Nothing reads it at run time.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
	public sealed class LgFsmStateDescriptionAttribute : Attribute
	{
		public LgFsmStateDescriptionAttribute(string Description, string Next, string Instructions, string Id)
		{
			this.Description = Description;
			this.Next = Next;
			this.Instructions = Instructions;
			this.Id = Id;
		}

		public string Description { get; private set; }
		public string Next { get; private set; }
		public string Instructions { get; private set; }
		public string Id { get; private set; }
	}
}
