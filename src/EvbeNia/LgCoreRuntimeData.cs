using System;
using EvbeNia.DataManagement;

namespace EvbeNia
{
	/// <summary>
	/// Runtime data specific to Lg Core features. This class should be defined on a per-game basis.
	/// Please note, only one of these classes should be defined. If this is not true, you will assert on initialization.
	/// </summary>
	public sealed class LgCoreRuntimeData : LgBaseClass
	{
		static LgCoreRuntimeData() {
			// Runs once, on the first use of any static member, so this guard only trips if
			// Accessor were assigned somewhere before the constructor body.
			DebugAssert(Accessor == null, "Cannot initialize LgCoreRuntimeData after it has already been initialized!");

			Accessor = new LgRuntimeAccessor("LgCoreRuntimeData");
		}
		
		// You must define some version of each of these functions:
		public static void Start( string name ) { Accessor.Start( name ); }
		public static void Start( int index ) { Accessor.Start( index ); }
		public static void Stop() { Accessor.Stop(); }
		public static string Name { get{ return Accessor.Name; } set{ Accessor.Name = value; } }
        public static int GetObjectCount() { return Accessor.Count(); }
        public static bool ContainsObject(string name) { return Accessor.Contains(name); }
        public static void RemoveAll() { Accessor.Clear(); }
        
        /// <summary>
        /// Every property below goes through these two wrappers, so the string key is the stored
        /// name and must stay unique per value.
        /// </summary>
        private static void Set<T1>( string key, T1 value ) { Accessor.Set ( key, value ); }
        /// <summary>
        /// The second argument is the default returned when the key has no stored value yet.
        /// </summary>
        private static T1 Get<T1>( string key, T1 defaultValue ) { return Accessor.Get ( key, defaultValue ); }
        private static LgRuntimeArray<T1> GetArray<T1>( string key, T1 defaultValue, int initialCapacity ) { return Accessor.GetArray ( key, defaultValue, initialCapacity ); }

		private static LgRuntimeAccessor Accessor;
		
        public static void Initialize()
        {
        }
        
        /// <summary>
        /// Returning false reports that no data migration was needed between the two versions.
        /// </summary>
        public static bool Update( string versionUpdatedFrom, string versionUpdatedTo )
        {
        	return false;
        }
        
		/// <summary>
		/// Example int, max 500 bytes
		/// </summary>
		public static int Example
		{
			get { return Get<int>( "Example", 0 ); }
            set { Set<int>( "Example", value ); }
        }
        
        /// <summary>
		/// Example bool array, max 500 bytes
		/// </summary>
		public static LgRuntimeArray<bool> ExampleArray
		{
			// Five bool elements, each defaulting to false until written.
			get { return GetArray<bool>( "ExampleArray", false, 5 ); }
        }


        public static void SetString(string name, string value)
        {
            Set<string>(name, value);
        }

        public static string GetString(string name, string defValue)
        {
            return Get<string>(name, defValue);
        }
	}
}
