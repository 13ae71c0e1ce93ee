/*
 * Typed view over a JSON array node whose elements are bool, a numeric type or string. SetType
 * fixes the element kind once from T. One constructor wraps an existing node and takes capacity
 * from its length; the other builds a new node parented to the named instance and fills it with
 * capacity copies of the default. Capacity is tracked apart from the node's list: the indexer and
 * RemoveAt check against capacity, while Length reports the list count.
 */
using EvbeNia.LGJSON;

namespace EvbeNia.DataManagement
{
	public class LgRuntimeArray<T> : LgBaseClass
	{
		JSONObject OurArray;
		JSONObject.Type OurArrayType;
		T defaultValue;
		int capacity;

		public LgRuntimeArray(JSONObject arrayObj, T defaultValue)
		{
			OurArray = arrayObj;
			this.defaultValue = defaultValue;
			SetType();

			this.capacity = arrayObj.list.Count;
		}

		public LgRuntimeArray(int initialCapacity, string InstanceName, string BranchName, T defaultValues)
		{
			this.OurArray = new JSONObject(JSONObject.Type.ARRAY);
			OurArray.parent = LgRuntimeVars.Branch_GetJsonNodeByName(BranchName, InstanceName);
			this.capacity = initialCapacity;

			this.defaultValue = defaultValues;
			SetType();

			InitArrayWithDefaults();
		}

		void InitArrayWithDefaults()
		{
			OurArray.list.Clear();
			OurArray.list.Capacity = capacity;
			for(int i = 0; i < capacity; i++)
			{
				this.OurArray.AddField(defaultValue);
			}
		}

		void SetType()
		{
			// IsAssignableFrom between value types holds only for the same type. So NUMBER covers
			// exactly double, float, short, int and long; types such as byte or uint reach the
			// assert.
			if(typeof(bool).IsAssignableFrom(typeof(T)))
			{
				this.OurArrayType = JSONObject.Type.BOOL;
			}
			else if(typeof(double).IsAssignableFrom(typeof(T)) || 
			        typeof(float).IsAssignableFrom(typeof(T)) || 
			        typeof(short).IsAssignableFrom(typeof(T)) || 
			        typeof(int).IsAssignableFrom(typeof(T)) || 
			        typeof(long).IsAssignableFrom(typeof(T)))
			{
				this.OurArrayType = JSONObject.Type.NUMBER;
			}
			else if(typeof(string) == typeof(T)){
				this.OurArrayType = JSONObject.Type.STRING;
				
				// A null string default becomes empty. Any default not already starting with a
				// quote is escaped and quoted, so ab"c becomes "ab\"c" and an empty default
				// becomes "".
				if(defaultValue == null){
					defaultValue = (T)((object)string.Empty);
				}
				string str = (string)((object)defaultValue);
				
				if(!str.StartsWith("\"")){
					str = "\"" + str.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
				}
				defaultValue = (T)((object)str);
			}
			else
			{
				DebugAssert(false, "LgRuntimeArray<T> constructor called with unknown or unusable type! Accepted types: bool, int(s), double, string.! Had type: " + typeof(T).ToString());
			}
		}

		public T this[int index]
		{
			get{
				DebugAssert(index < capacity, "ArrayOutOfBounds; trying to get index: " + index.ToString() + " of an array with capacity: " + capacity.ToString());
				T arVal;
				arVal = default(T);
				
				switch(this.OurArrayType) 
				{
					case JSONObject.Type.BOOL:
						arVal = (T)((object)((JSONObject)OurArray.list[index]).b);
						break;
					case JSONObject.Type.NUMBER:
						arVal = LgRuntimeVars.ConvertFromDouble<T>(((JSONObject)OurArray.list[index]).n);
						break;
					case JSONObject.Type.STRING:
						arVal = (T)((object)((JSONObject)OurArray.list[index]).str);
						break;
					default:
						DebugAssert(false, "Unfamiliar array type of array in BaRuntimeArrayWrapper Get Indexer");
						break;
				}
				
				return arVal;
			}
			set{
				DebugAssert(index < capacity, "ArrayOutOfBounds; trying to set index: " + index.ToString() + " of an array with capacity: " + capacity.ToString());
				
				switch(this.OurArrayType) 
				{
					case JSONObject.Type.BOOL:
						((JSONObject)OurArray.list[index]).b = ((bool)((object)value));
						break;
					case JSONObject.Type.NUMBER:
						((JSONObject)OurArray.list[index]).n = System.Convert.ToDouble(value);
						break;
					case JSONObject.Type.STRING:
						((JSONObject)OurArray.list[index]).str = ((string)((object)value));
						break;
					default:
						DebugAssert(false, "Unfamiliar array type of array in BaRuntimeArrayWrapper Set Indexer");
						break;
				}
			}
		}

		public int Length{ get{ return OurArray.list.Count;} }

		public int Capacity{ get{ return capacity; } }

		public JSONObject Me{ get{ return OurArray; } }

		/// <summary>
		/// Grows capacity by one per call. String values get the same escaping and quoting as the
		/// default.
		/// </summary>
		public void Add(T value)
		{
			this.capacity ++;

			if(typeof(T) == typeof(string)){
				string str = (string)((object)value);
				
				if(!str.StartsWith("\"")){
					str = "\"" + str.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
				}
				value = (T)((object)str);
			}

			this.OurArray.AddField(value);
		}

		/// <summary>
		/// Shrinks the list but not capacity, so after one removal from five elements Length is 4
		/// and Capacity stays 5.
		/// </summary>
		public void RemoveAt(int index)
		{
			DebugAssert(index < capacity, "ArrayOutOfBounds; trying to remove at index: " + index.ToString() + " when the array count is at: " + capacity.ToString());
			this.OurArray.list.RemoveAt(index);
		}

		public void ResetArray()
		{
			InitArrayWithDefaults();
		}

		/// <summary>
		/// Rebuilds the list with the given number of default values, dropping all current
		/// contents.
		/// </summary>
		public void ResetArrayToNewCapacity(int capacity)
		{
			this.capacity = capacity;
			InitArrayWithDefaults();
		}
	}
}
