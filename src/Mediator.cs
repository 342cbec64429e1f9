/*
 * Base view-side mediator with a fixed id and lifecycle hooks; by default it observes nothing.
 */
using System.Collections.Generic;

namespace Base
{
    public class Mediator{ 

        protected int _id;
        public virtual int Id{
            get{ return _id;}
        }

		public Mediator(int id)
        {
            _id = id;
        }

        public virtual void OnRegister()
        {
        }

        public virtual void OnUnregister()
        {
        }

        public virtual List<int> ObserveDataIDs(){
            // Returns a new empty list on each call; subclasses return the data ids they want to
            // be notified about.
            return new List<int>();
        }

        /// <summary>
        /// call when observable data changed
        /// </summary>
        /// <param name="dataID"></param>
        public virtual void OnNotified(int dataID)
        {
        }
    }
}
