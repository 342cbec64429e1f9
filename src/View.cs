/*
 * Keeps mediators by Id. For each data ID a mediator returns from ObserveDataIDs, it also keeps a
 * list of the mediators to call OnNotified on when NotifyMediators is called with that ID. Both
 * maps are changed under _syncRoot, and OnRegister and OnUnregister run after the lock is
 * released.
 */
using System.Collections.Generic;
namespace Base
{
	public class View
	{
		protected Dictionary<int, Mediator> _mediatorMap = new Dictionary<int, Mediator> ();
		protected Dictionary<int, List<Mediator>> _notifyMap = new Dictionary<int, List<Mediator>> ();
		protected readonly object 	_syncRoot = new object ();

		public void RegisterMediator(Mediator mediator)
		{
			// A duplicate Id is logged and rejected, so OnRegister is not called a second time.
			// This check runs before the lock is taken.
			if(_mediatorMap.ContainsKey(mediator.Id))
			{
				Framework.ErrorLogger("[View] There is already has the mediator : " + mediator.Id);
				return;
			}

			lock (_syncRoot) 
			{
				_mediatorMap[mediator.Id] = mediator;
				var dataIDs = mediator.ObserveDataIDs ();
				for(int i = 0; i < dataIDs.Count; ++i)
				{
					RegisterNotify (dataIDs[i], mediator);
				}
			}

			mediator.OnRegister ();
		}

		public void UnregisterMediator(int mediatorID)
		{
			Mediator mediator = null;

			lock (_syncRoot) 
			{
				if (_mediatorMap.ContainsKey (mediatorID)) {
					mediator = _mediatorMap [mediatorID];
					// ObserveDataIDs is called again here, so it must return the same IDs as at
					// registration for every notify entry to be removed.
					var dataIDs = mediator.ObserveDataIDs ();
					for (int i = 0; i < dataIDs.Count; ++i) {
						UnregisterNotify (dataIDs [i], mediator);
					}

					_mediatorMap.Remove (mediatorID);
				}
			}

			if(mediator != null)
				mediator.OnUnregister ();
		}

		public void NotifyMediators(int dataID)
		{
			lock (_syncRoot) 
			{
				if(_notifyMap.ContainsKey(dataID))
				{
					if (_notifyMap [dataID] != null) 
					{
						// The array copy lets an OnNotified handler register or unregister
						// mediators without breaking this loop; the lock is reentrant for the same
						// thread.
						var notifyMediators = _notifyMap[dataID].ToArray();
						for(int i = 0; i < notifyMediators.Length; ++i)
						{
							var notifyMediator = notifyMediators[i];
							if(notifyMediator != null) 
								notifyMediator.OnNotified(dataID);
						}
					}
				}
			}
		}

		private Mediator GetMediator(int mediatorID)
		{
			lock (_syncRoot) {
				if (!_mediatorMap.ContainsKey (mediatorID))
					return null;
				return _mediatorMap [mediatorID];
			}
		}

		private void RegisterNotify(int dataID, Mediator mediator)
		{
			lock (_syncRoot) {
				if (!_notifyMap.ContainsKey (dataID)) {
					_notifyMap [dataID] = new List<Mediator> ();
				}

				// An ID listed twice adds the mediator twice, so it is notified twice; each
				// UnregisterNotify call removes one occurrence.
				_notifyMap [dataID].Add (mediator);
			}
		}

		private void UnregisterNotify(int dataID, Mediator mediator)
		{
			lock (_syncRoot) {
				if (_notifyMap.ContainsKey (dataID)) {
					if (_notifyMap [dataID] != null) {
						_notifyMap [dataID].Remove (mediator);
						// Empty lists are removed so the map holds only IDs that have listeners.
						if (_notifyMap [dataID].Count == 0)
							_notifyMap.Remove (dataID);
					}
				}
			}
		}
	}
}
