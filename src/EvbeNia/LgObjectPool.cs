/*
 * Pool of existing LgObject subclasses split into an available list and an in-use list; it never
 * creates objects itself. AddObject puts an object in the available list. UseObject moves the
 * front available object to in-use, or returns null when none is left. FreeObject moves an object
 * back to the end of the available list.
 */
using UnityEngine;

using System.Collections.Generic;
using System.Collections;

namespace EvbeNia {
	public class LgObjectPool<generic> : LgObject where generic : LgObject {

		protected ArrayList AvailableArray;
		protected ArrayList InUseArray;

		public LgObjectPool(string name) : base(name) {
			this.AvailableArray = new ArrayList();
			this.InUseArray = new ArrayList();
		}

		public void AddObject( generic newObj ) {
			AvailableArray.Add( newObj );
		}

		public generic UseObject() {
			generic retval = null;
			
			if ( AvailableArray.Count > 0 ) {

				retval = (generic)AvailableArray[0];
				AvailableArray.RemoveAt(0);
				InUseArray.Add(retval);
			}

			return retval;
		}

		public int GetFreeCount() {
			return this.AvailableArray.Count;
		}

		/// <summary>
		/// Freeing an object that is not in use still appends it, so freeing one twice lists it
		/// twice as available.
		/// </summary>
		public void FreeObject( generic obj ) {
			this.InUseArray.Remove( obj );
			this.AvailableArray.Add( obj );
		}

		public int GetUsedCount() {
			return this.InUseArray.Count;
		}

		public generic GetUsedObject( int index ) {
			
			DebugAssert( index >= 0 && index < InUseArray.Count, "Out of range");
			
			return (generic)InUseArray[ index ];
		}

		/// <summary>
		/// Returns a new list, so changes to it do not touch the pool.
		/// </summary>
		public List<generic> GetUsedObjects() {
			
			List<generic> returnList = new List<generic>();
			
			foreach( object obj in InUseArray ) {
				returnList.Add((generic)obj);
			}

			return returnList;
		}

		public generic GetFreeObject( int index ) {
			
			DebugAssert( index >= 0 && index < AvailableArray.Count, "Out of range");
			
			return (generic)AvailableArray[ index ];
		}

	}
}
