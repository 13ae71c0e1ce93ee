/*
 * Base for named objects kept in one static registry list. Each constructor adds its object, and
 * Destroy removes it, sets wasDestroyed and clears the name. DestroyAllObjects tears the registry
 * down, sparing persistent objects unless told otherwise. It asserts when an object's Destroy
 * override did not chain to this base.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

namespace EvbeNia {
	public class LgObject : LgBaseClass, ILgObject {

		/// <summary>
		/// Gates the private DebugLog only; other logging is unaffected.
		/// </summary>
		public static bool bDebugOutput = false;

		string name;
		protected bool indestructable;
		internal bool wasDestroyed;

		// Set a collection of all the objects, since we don't care to keep track of them in the scene
		static ArrayList allObjectsList;

		public LgObject(string thisName) {
			this.name = thisName;

			if (allObjectsList == null) // Init new objects
				allObjectsList = new ArrayList(100);

			allObjectsList.Add(this);
			this.wasDestroyed = false;
			this.indestructable = false;
		}

		void DebugLog(string output) {
			if (bDebugOutput)
				DebugLog( output, "LgObject" );
		}

		/// <summary>
		/// Overrides must call this base version, or DestroyAllObjects asserts because wasDestroyed
		/// stays false.
		/// </summary>
		public virtual void Destroy() {
			allObjectsList.Remove(this);
			this.wasDestroyed = true;
			this.name = null;
		}

		public void MakePersistent() {
			indestructable = true;
		}

		public bool IsPersistent() {
			return indestructable;
		}

		public string GetName() {
			return this.name;
		}

		protected internal void SetName( string name) {
			this.name = name;
		}

		public static void DestroyAllObjects(bool bDestroyPersistent) {

			// Remove all objects
			if (allObjectsList != null) {
				DebugLogWarning("Obj count before destroy: " + allObjectsList.Count);

				int objCount = allObjectsList.Count;

				// Walks backwards so that RemoveAt(i-1) never shifts entries not yet visited. Each
				// object is removed before its Destroy runs, so the Remove inside Destroy finds
				// nothing.
				for ( int i = objCount; i > 0; i-- ) {

					LgObject obj = (LgObject)allObjectsList[i-1];
					
					// Destroy any object that isn't marked as indestructable, or we are doing a complete teardown
					if (!obj.indestructable || bDestroyPersistent) {
						allObjectsList.RemoveAt(i-1);
						// The name is saved because Destroy sets it to null and the assert message
						// needs it.
						string temp = obj.name;

                        obj.Destroy();

                        if (!obj.wasDestroyed) {
                            DebugAssert(false, "Destroy chain broken for: " + temp + ".\n Check all Destroy() overrides call base class!");
                        }
					} else {

                        obj.DebugLog("Keeping persistent object: " + obj.GetName());
					}
				}
					
				DebugLogWarning("Obj count after destroy: " + allObjectsList.Count);

				// An empty registry is set to null and recreated by the next constructor.
				// Otherwise it is rebuilt from survivors that are non-null and not destroyed.
				if (allObjectsList.Count == 0) {

					allObjectsList = null;

				} else {
					ArrayList temp = new ArrayList(allObjectsList.Count);
					
					foreach( LgObject item in allObjectsList ) {
						if (item != null && !item.wasDestroyed)
							temp.Add(item);
					}
					allObjectsList = temp;
				}

			}

		}

	}
}
