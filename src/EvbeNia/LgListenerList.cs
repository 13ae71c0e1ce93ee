using System;
using System.Collections;
using EvbeNia.FsmManagement;

namespace EvbeNia
{
	// Container for Lambda listeners, used to implement the observer pattern in various classes.
	// Can be handed to lambda functions by reference, which allow lambdas to add or remove items safely.
	public class LgListenerList : LgObject
	{
		// List of listeners as objects, designed so they can be cast-cheaply with "as"
		protected ArrayList ListenersArray;
		
		// Array of listeners, auto-generated when needed
		private object[] iteratorArray;

		// Allows a constrained size of listener list
		public LgListenerList(string name, int maxSize) : base(name)
		{
			DebugAssert(ListenersArray == null, "InternalArray is not null in Create()!");
			ListenersArray = new ArrayList(maxSize);
		}

		// Clean up the array
		public override void Destroy()
		{
			if (ListenersArray != null)
				ListenersArray.Clear();
			// Dropping the snapshot makes a later GetElementArray rebuild from the cleared list.
			iteratorArray = null;

			base.Destroy();
		}

		// Invalidate the iterator
		// enqueue a listener to the end of the listener list
		public void AddListener(object listener)
		{
			DebugAssert(!ListenersArray.Contains(listener), "Attempting to double-insert a listener");
			// Inserting at Count appends, so listeners are notified in registration order.
			ListenersArray.Insert(ListenersArray.Count, listener);
			iteratorArray = null;
		}
		
		public void AddListenerToFront(object listener)
		{
			DebugAssert(!ListenersArray.Contains(listener), "Attempting to double-insert a listener");
			// Front insertion makes this listener run before all earlier ones.
			ListenersArray.Insert(0, listener);
			iteratorArray = null;
		}

		// Invalidate the iterator
		// Remove the given listener from the list, if it exists.
		public void RemoveListener(object listener)
		{
			if (LgCore.IsDebug() && !ListenersArray.Contains(listener))
			{
			}

			// Removing an absent listener does nothing, but still discards the snapshot.
			ListenersArray.Remove(listener);
			iteratorArray = null;
		}
		
		// Return an array of the elements in the listener list
		public object[] GetElementArray()
		{
			if (iteratorArray == null)
			{
				// Snapshot is rebuilt only after the list changed, so a listener may add or remove
				// itself while callers iterate the returned array without disturbing that pass.
				iteratorArray = ListenersArray.ToArray();
			}
			
			return iteratorArray;
		}

		/// <summary>
		/// Detects if this listener list contains the specified object.
		/// </summary>
		/// <param name="o">The object to search for in the listener list.</param>
		/// <returns><c>true</c>, if element is contained in the listener list, <c>false</c> otherwise.</returns>
		public bool Contains(object o)
		{
			return ListenersArray.Contains(o);
		}
		
		public int Length()
		{
			// Counts through the snapshot, so calling this may allocate a new array after a
			// change.
			return GetElementArray().Length;
		}
	}
}
