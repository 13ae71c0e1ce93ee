/*
 * Abstract base for named managers. It offers empty virtual hooks for update, GUI, scene and
 * application events, plus a listener list of LgObjects made persistent at construction.
 * Subclasses override only the hooks they need. DoDestroy sets the list to null and marks the
 * manager destroyed, so the listener methods must not be called after it.
 */
using UnityEngine;

namespace EvbeNia {
	public abstract class LgManager : LgBaseClass  {

		protected LgListenerList eventListeners;

		private bool bWasDestroyed;

		string name;
		public LgManager( string name ) {

			this.name = name;
			this.eventListeners = new LgListenerList(name + "EventListeners", 30);
			this.eventListeners.MakePersistent();
		}

		public string GetName() {
			return name;
		}

		public bool WasDestroyed() {
			return this.bWasDestroyed;
		}

		public virtual void DoUpdate() {

		}

		public virtual void DoPausedUpdate() {
			
		}

		public virtual void DoFixedUpdate() {
			
		}

		public virtual void DoOnGUI() {
		
		}

		public virtual void DoLateUpdate() {
			
		}

		public virtual void DoOnApplicationLoadScene() {
			
		}

		public virtual void DoOnApplicationLoadAdditiveScene() {
			
		}
		
		public virtual void DoOnApplicationUnloadScene() {
			
		}

		public virtual void DoOnApplicationPause() {

		}

		public virtual void DoOnApplicationResume() {

		}
		
		public virtual void DoOnApplicationQuit() {
			
		}

		/// <summary>
		/// Overrides should call this base version so that WasDestroyed reports true.
		/// </summary>
		public virtual void DoDestroy() {
			this.eventListeners = null;
			this.bWasDestroyed = true;
		}

		public void AddListener( LgObject listener ) {

			this.eventListeners.AddListener( listener );
		}

		public void AddListenerToFront( LgObject listener ) {
			
			this.eventListeners.AddListenerToFront( listener );
		}

		public virtual void RemoveListener( LgObject listener ) {

			this.eventListeners.RemoveListener( listener );
		}

		public bool IsListener( LgObject listener )	{

			return this.eventListeners.Contains(listener);
		}

		/// <summary>
		/// Drops listeners whose wasDestroyed flag is set and skips null entries. It removes them
		/// through the virtual RemoveListener, so subclass overrides see each removal.
		/// </summary>
		public void RemovedDestroyedListeners() {

			foreach( LgObject l in eventListeners.GetElementArray() ) {
				if( l != null ) {
					if( l.wasDestroyed ) {
						RemoveListener( l );
					}
				}
			}
		}
	}
}
