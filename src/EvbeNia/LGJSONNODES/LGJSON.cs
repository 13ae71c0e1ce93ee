/*
 * Wraps decoded JSON containers in typed nodes: HashNode views a Hashtable held in the inherited
 * json field, and the array nodes view an ArrayList. HashNode reads values by string key or by
 * position, converting them to the requested type, and wraps nested Hashtable or ArrayList values
 * as child nodes through Create, passing itself as parent. SimpleArrayNode holds primitive
 * elements converted on read, while NodeArrayNode holds nested containers and wraps each one on
 * access. A node works directly on the container it was given, so adding or setting through it
 * changes that container. HashNode builds its debug text by reading its own public properties
 * through reflection.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Reflection;
using System.Globalization;


namespace EvbeNia.LGJSONNODES
{
    public class HashNode : SimpleNode
    {
        public HashNode()
            :base()
        {}

        /// <summary>
        /// Null when json holds anything other than a Hashtable, so every member below that uses
        /// hash expects a Hashtable-backed node.
        /// </summary>
        public Hashtable hash
        {
            get
            {
                return json as Hashtable;
            }
        }

        /// <summary>
        /// Builds text of the form name : { prop : value, ... } from each public property of the
        /// runtime type, read through its getter. A property whose value is itself a node is
        /// printed fully when bRecursive is set, or as its name and ToString otherwise.
        /// </summary>
        internal override string _debugPrint(bool bRecursive)
        {
            string desc = name + " : { ";
            string currentProp = string.Empty;
            try
            {
                PropertyInfo[] props = this.GetType().GetProperties() as PropertyInfo[];
                for (int i = 0; i < props.Length; ++i)
                {
                    PropertyInfo pi = props[i];
                    currentProp = pi.Name;
                    MethodInfo mi = pi.GetGetMethod();
                    object[] parms = new object[0];
                    object oVal = mi.Invoke(this, parms);
                    SimpleNode sn = oVal as SimpleNode;
                    if(sn != null)
                    {
                        if(bRecursive)
                        {
                            desc += sn._debugPrint(bRecursive);
                        }
                        else
                        {
                            desc += sn.name + " : " + sn;
                        }
                    }//if
                    else
                    {
                        desc += pi.Name + " : " + oVal;
                    }
                    if (i != props.Length - 1)
                        desc += ", ";
                }//foreach
            }
            catch(Exception ex)
            {
                // An exception from any getter ends the loop, so the properties after it are left
                // out and only this warning naming the failing property is logged; the closing
                // brace is still appended below.
                string msg = "Exception thrown getting property: " + currentProp + " - ";
                if (ex.InnerException != null)
                {
                    msg += ex.InnerException.Message;
                }
                msg += "outer: " + ex.Message;
                DebugLogWarning(msg);
            }

            desc += " } ";
            return desc;
        }

        /// <summary>
        /// Looks up a value by string key or by position and returns defVal when nothing is found
        /// or the stored value is null. An int key counts entries in Hashtable enumeration order,
        /// which is not insertion order, so index 0 is whichever entry the table enumerates first;
        /// an index past the end leaves the value null and yields defVal.
        /// </summary>
        public T TryGetValueHash<T>(object keyVal, T defVal)
        {
            object oVal = null;
            DebugAssert(keyVal is int || keyVal is string, "The key value parameter must be of type int or string!");
            if (keyVal is int)
            {
                int nIdx = 0;
                foreach (DictionaryEntry de in hash)
                {
                    if (nIdx == (int)keyVal)
                    {
                        oVal = this.hash[de.Key];
                        break;
                    }
                    ++nIdx;
                }
            }
            else if (keyVal is string)
            {
                if (this.Contains(keyVal as string))
                    oVal = this.hash[keyVal];
            }

            //Make sure we got something, otherwise use default value
            if (oVal == null)
            {
                oVal = defVal;
            }
            //Check type, if not the same as our return type, try to do an automatic conversion
            //If the conversion still fails, assert
            if(oVal != null && !(oVal is T))
            {
                //Need to do some of the more common conversions on our own because ToType is pretty limited
                if (typeof(T) == typeof(string))
                {
                    // Any value becomes a string with invariant formatting, so a float 1.5 becomes
                    // "1.5" whatever the current locale.
                    oVal = Convert.ToString(oVal, CultureInfo.InvariantCulture);
                }
                else if (typeof(T) == typeof(float) && oVal is int)
                {
                    oVal = Convert.ToSingle((int)oVal);
                }
                else if (typeof(T) == typeof(int) && oVal is float)
                {
                    // Convert rounds to the nearest integer with halves going to even, so 3.7f
                    // gives 4 and 2.5f gives 2.
                    oVal = Convert.ToInt32((float)oVal);
                }
                else if (typeof(T) == typeof(double) && oVal is float)
                {
                    oVal = Convert.ToDouble((float)oVal);
                }
                else if (typeof(T) == typeof(float) && oVal is double)
                {
                    oVal = Convert.ToSingle((double)oVal);
                }
                else if (typeof(T) == typeof(double) && oVal is int)
                {
                    oVal = Convert.ToDouble((int)oVal);
                }
                else if (typeof(T) == typeof(int) && oVal is double)
                {
                    oVal = Convert.ToInt32((double)oVal);
                }

                //Handle string
                else if (typeof(T) == typeof(int) && oVal is string)
                {
                    // Surrounding whitespace is trimmed first; text that does not parse makes
                    // Convert throw, and the exception leaves this method.
                    oVal = Convert.ToInt32(((string)oVal).Trim());
                }
                else if (typeof(T) == typeof(float) && oVal is string)
                {
                    oVal = Convert.ToSingle(((string)oVal).Trim(), CultureInfo.InvariantCulture);
                }
                else if (typeof(T) == typeof(double) && oVal is string)
                {
                    oVal = Convert.ToDouble(((string)oVal).Trim(), CultureInfo.InvariantCulture);
                }
                else if (typeof(T) == typeof(bool) && oVal is string)
                {
                    // Convert.ToBoolean accepts only "true" or "false" in any letter case; text
                    // such as "1" or "yes" throws a FormatException.
                    oVal = Convert.ToBoolean(((string)oVal).Trim());
                }
                else
                {
                    DebugAssert(false, "Add conversion to: " + typeof(T) + " from " + oVal.GetType());
                }
            }
            // For a class T, a missing value combined with a null defVal returns null.
            return (T)oVal;
        }

        /// <summary>
        /// Returns the child container under a string key or position wrapped as T, or default(T),
        /// which is null for node classes, when the key is missing or its value is null. The
        /// Hashtable indexer yields null for a missing string key, so the string branch needs no
        /// Contains check.
        /// </summary>
        public override T TryGetChild<T>(object keyVal)
        {
            object oVal = null;
            T chldNode = default(T); //Should be null if it is class
            DebugAssert(keyVal is int || keyVal is string, "The key value parameter must be of type int or string!");
            if (keyVal is int)
            {
                int nIdx = 0;
                foreach (DictionaryEntry de in hash)
                {
                    if (nIdx == (int)keyVal)
                    {
                        oVal = this.hash[de.Key];
                        if (oVal != null) //Found a match
                        {
                            DebugAssert(oVal is Hashtable || oVal is ArrayList, "Expected " + typeof(Hashtable)
                                + " or " + typeof(ArrayList) + " value for: " + oVal + " Instead, object is type "
                                + oVal.GetType());
                            // The entry's own key becomes the child's name; a key that is not a
                            // string gives a null name.
                            chldNode = Create<T>(oVal, this, de.Key as string);
                        }
                        break;
                    }
                    ++nIdx;
                }
            }
            else if (keyVal is string)
            {
                oVal = this.hash[keyVal];
                if (oVal != null) //Found a match
                {
                    DebugAssert(oVal is Hashtable || oVal is ArrayList, "Expected " + typeof(Hashtable)
                        + " or " + typeof(ArrayList) + " value for: " + oVal + " Instead, object is type "
                        + oVal.GetType());
                    chldNode = Create<T>(oVal, this, keyVal as string);
                }
            }
            return chldNode;
        }

        /// <summary>
        /// Copies keys in enumeration order; every key must be a string, otherwise the cast throws
        /// an InvalidCastException.
        /// </summary>
        public string[] GetKeys()
        {
            string[] retVal = new string[hash.Keys.Count];
            int idx =0;
            foreach(DictionaryEntry de in hash)
            {
                retVal[idx++] = (string)de.Key;
            }
            return retVal;
        }

        public bool Contains(string childName)
        {
            return hash.Contains(childName);
        }

        /// <summary>
        /// Replaces the value under an existing key or adds a new entry, so two calls with the same
        /// key leave one entry holding the second value.
        /// </summary>
        public void SetValue<T>(string key, T value)
        {
            if (hash.Contains(key))
                this.hash[key] = value;
            else
                hash.Add(key, value);
        }
    }//Class

    public abstract class BaseArrayNode<T> : SimpleNode
    {
        protected BaseArrayNode()
            : base()
        {
        }

        /// <summary>
        /// The ArrayList inside json, or null when json holds another type.
        /// </summary>
        public ArrayList array
        {
            get
            {
                return json as ArrayList;
            }
        }

        public int Count()
        {
            return array.Count;
        }

        /// <summary>
        /// The ArrayList indexer throws ArgumentOutOfRangeException for any index outside 0 to
        /// Count - 1.
        /// </summary>
        protected object GetOrAssert(int index)
        {
            DebugAssert(index >= 0 && index <= array.Count, "Array index our of bounds: " + index);
            object item = array[index];
            return item;
        }

        /// <summary>
        /// Returns null instead of throwing for an index outside 0 to Count - 1, which lets the
        /// NodeArrayNode indexer report a missing element as default(T).
        /// </summary>
        protected object TryGet(int index)
        {
            object item = null;
            if (index >= 0 && index < array.Count)
            {
                item = array[index];
            }
            return item;
        }

        protected void SetOrAssert(int index, T value)
        {
            DebugAssert(index >= 0 && index <= array.Count, "Array index our of bounds: " + index);
            array[index] = value;
        }
    }

    public class SimpleArrayNode<T> : BaseArrayNode<T>
        where T : IConvertible
    {
        public SimpleArrayNode()
            : base()
        {}

        /// <summary>
        /// Appends to the list and returns the same value, so the call can sit inside an
        /// assignment.
        /// </summary>
        public T Add(T obj)
        {
            this.array.Add(obj);
            return obj;
        }

        /// <summary>
        /// Prints name : [ a, b, c ] using each element's ToString, with no separator after the
        /// last element.
        /// </summary>
        internal override string _debugPrint(bool bRecursive)
        {
            string desc = name + " : [ ";
            for(int i = 0; i < this.array.Count; ++i)
            {
                desc += this.array[i];
                if (i != this.array.Count - 1)
                    desc += ", ";
            }
            desc += " ] ";
            return desc;
        }

        public T[] ToArray()
        {
            // Decoded JSON numbers are ints or floats; each element is converted to T, as the
            // hash getters convert their values.
            return Array.ConvertAll(this.array.ToArray(), item => (T)Convert.ChangeType(item, typeof(T), CultureInfo.InvariantCulture)); 
        }

        public T this[int index] 
        {
            get 
            {
                // Converted as ToArray converts; an element that cannot be converted throws.
                T node = (T)Convert.ChangeType(GetOrAssert(index), typeof(T), CultureInfo.InvariantCulture);
                DebugAssert(node != null, "Not expected type: " + typeof(T));
                return node;
            }
            set
            {
                this.SetOrAssert(index, value);
            }
        }
    }

    public class NodeArrayNode<T> : BaseArrayNode<T>
        where T : SimpleNode, new()
    {
        public NodeArrayNode()
            : base()
        { }

        internal override string _debugPrint(bool bRecursive)
        {
            string desc = name + " : [ ";
            for (int i = 0; i < this.array.Count; ++i)
            {
                // A null element gives a null wrapper, so the raw list entry is printed instead.
                SimpleNode sn = this[i] as SimpleNode;
                if (sn!=null)
                {
                    if(bRecursive)
                    {
                        desc += sn.DebugPrint(bRecursive);
                    }
                    else
                    {
                        // Without recursion the wrapped container itself is printed, which for a
                        // Hashtable or ArrayList shows its ToString.
                        desc += sn.json;
                    }
                }
                else
                    desc += this.array[i];
                if (i != this.array.Count - 1)
                    desc += ", ";
            }
            desc += " ] ";
            return desc;
        }

        /// <summary>
        /// Appends a new empty container to the list and returns it wrapped as T: a Hashtable for
        /// HashNode types, an ArrayList for every other node type.
        /// </summary>
        public T Add()
        {
            Type type = typeof(T);
            object ob = null;
            // HashNode itself and its subclasses both get a Hashtable.
            if(type == typeof(HashNode) || type.IsSubclassOf(typeof(HashNode)))
            {
                ob = new Hashtable();
            }
            else
            {
                ob = new ArrayList();
            }
            array.Add(ob);
            return this[array.Count - 1];
        }

        /// <summary>
        /// Wraps the container at index as T named "arrayelt"; an index out of range or a null
        /// element yields default(T) instead of throwing.
        /// </summary>
        public T this[int index] 
        {
            get
            {
                object oVal = TryGet(index);
                T nde = default(T);
                if(oVal != null)
                {
                    DebugAssert(oVal is Hashtable || oVal is ArrayList, "Node is not a complex type");
                    nde = Create<T>(oVal, this, "arrayelt"); 
                }
                return nde;
            }
            set
            {
                DebugAssert(false, "DEV: untested.. not sure what the meaning of this would be");
                SetOrAssert(index, value);
            }
        }
    }
}//Selsalio namespace
