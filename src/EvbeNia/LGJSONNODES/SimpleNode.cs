using System;
using System.Text;
using System.Collections;


namespace EvbeNia.LGJSONNODES
{
	public abstract class SimpleNode : LgBaseClass
	{
		// These shouldn't really be accessible outside this class, 
		// but it makes refactoring easier..
		internal object json;
		internal SimpleNode parent;
		internal string name;
		
		public static T CreateFromJsonString<T>(string jsonString) where T:SimpleNode, new()
		{
			// Null or empty input is parsed as an empty object, so the root is never built from
			// null text.
			if (jsonString == null || jsonString.Length == 0)
				jsonString = "{}";

			object json = JSON.JsonDecode(jsonString);
			return SimpleNode.Create<T>(json, null, "root");
		}
		
		public string Serialize()
		{
			return(JSON.JsonEncode(this.json));
		}
		
		public static T CreateFromJson<T>(object json) where T:SimpleNode, new()
		{
			return SimpleNode.Create<T>(json, null, "root");
		}
		
		public static string EncodeTo64(string toEncode)
		{
			string returnValue = string.Empty;
			if ( !string.IsNullOrEmpty(toEncode) )
			{
				// Surrounding whitespace is trimmed, then ASCII encoding turns any non-ASCII
				// character into '?'.
				byte[] toEncodeAsBytes = System.Text.Encoding.ASCII.GetBytes(toEncode.Trim());
				returnValue = System.Convert.ToBase64String(toEncodeAsBytes);
			}
			return returnValue;
		}
			
		public static string DecodeFrom64(string encodedData)
		{
			string returnValue = string.Empty;
			if ( !string.IsNullOrEmpty(encodedData) )
			{
				// FromBase64String throws FormatException on malformed input. It is not caught
				// here.
				byte[] encodedDataAsBytes = System.Convert.FromBase64String(encodedData.Trim());
				returnValue = System.Text.Encoding.ASCII.GetString(encodedDataAsBytes);
			}
			return returnValue;
		}
		
		internal static T Create<T>(object json, SimpleNode parent, string name) where T:SimpleNode, new()
		{
			T t = new T();
			
			// Null json gets a container chosen by node type: a Hashtable for HashNode types, and
			// an ArrayList for everything else.
			if (json == null)
			{
				if (t as HashNode != null)
				{
					json = new Hashtable();
				}
				else
				{
					json = new ArrayList();
				}
			}
			
			t.json = json;
			t.parent = parent;
			t.name = name;

			return t;
		}
		
		public bool isArray()
		{
			return !isHash();
		}
		
		public bool isHash()
		{
			Type myType = this.GetType();
			// Hash-ness comes from the node's class, not from the json it wraps.
			return( myType == typeof(HashNode) || myType.IsSubclassOf(typeof(HashNode)) );
		}

		internal virtual string _debugPrint(bool bRecursive)
		{
			// PURE VIRTUAL MUST BE OVERRIDDEN
			DebugAssert(false, "Must implement this..");
			return null;
		}

		public string DebugPrint(bool bRecursive) 
		{
			return _debugPrint(bRecursive);
		}
		
		public T GetValue<T>(object keyVal) where T:IConvertible
		{
			HashNode forceHash = this as HashNode;
			if( forceHash != null )
			{
				if ( !forceHash.hash.ContainsKey(keyVal) )
				{
					// A missing key only asserts. The call still returns default(T) through
					// TryGetValueHash.
					DebugAssert(false, "GetValue Failed. HashNode " + forceHash.name + " does not contain key " + keyVal.ToString() + " in hash : " + forceHash.Serialize());
				}
			}
			else
			{
				DebugAssert("Should never happen!");
			}
			return forceHash.TryGetValueHash<T>(keyVal, default(T));
		}
		
		public T TryGetValue<T>(object keyVal, T defVal) where T:IConvertible
		{
			HashNode forceHash = this as HashNode;
			if( forceHash != null )
			{
				// nothing to do here really...
			}
			else
			{
				DebugAssert(false, "Should never happen!");
			}
			return forceHash.TryGetValueHash<T>(keyVal, defVal);
		}


		/// <summary>
		/// Gets the child.
		/// 	Return null (and assert) if child doesn't exist.
		/// </summary>
		/// <returns>The child.</returns>
		/// <param name="keyVal">Key value.</param>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		public T GetChild<T>(object keyVal) where T:SimpleNode, new()
		{
			T t = this.TryGetChild<T>(keyVal);
			DebugAssert(t != null, "Failed to find child of name or index: " + keyVal + " node in parent: " + name);
			return t;
		}
		
		/// <summary>
		/// Trygets the child.
		/// 	 Return null if child doesn't exist.
		/// </summary>
		/// <returns>The child.</returns>
		/// <param name="keyVal">Key value.</param>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		public virtual T TryGetChild<T>(object keyVal) where T:SimpleNode, new()
		{
			// PURE VIRTUAL MUST BE OVERRIDDEN
			DebugAssert(false, "Must implement TryGetChild...");
			return null;
		}
		
		/// <summary>
		/// Gets the or create child.
		/// </summary>
		/// <returns>The or create child.</returns>
		/// <param name="keyVal">Key value.</param>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		public T GetOrCreateChild<T>(object keyVal) where T:SimpleNode,new()
		{
			// An existing child is returned as is, even if its json kind does not match T.
			T t = TryGetChild<T>(keyVal);
			if (t == null)
			{
				Type childType = typeof(T);
				object jsonChild = null;
				// The new child's container depends on T: a Hashtable for HashNode types, and an
				// ArrayList otherwise.
				if (childType == typeof(HashNode) || childType.IsSubclassOf(typeof(HashNode)))
				{
					jsonChild = new Hashtable();
				}
				else
				{
					jsonChild = new ArrayList();
				}
				
				if (isHash())
				{
					Hashtable h = json as Hashtable;
					h.Add (keyVal, jsonChild);
				}
				else
				{
					// In an array parent the key is not used as a position. The child is appended
					// to the end, and keyVal only becomes its name.
					DebugAssert(false, "maybe ok, but untested.. we'd be adding an element to a parent array");
					ArrayList a = json as ArrayList;
					a.Add(jsonChild);
				}
				
				// The new node wraps the very object just inserted into the parent's json, so
				// edits to the child show up when the parent is serialized.
				t = SimpleNode.Create<T>(jsonChild, this, keyVal.ToString());
			}
			
			return t;
		}
	}
}
