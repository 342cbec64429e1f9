/*
 * Base unit of work for TaskManager, which keeps calling Update until Request.IsDone is set;
 * CallbackTask runs its callback inside Start and marks itself done at once.
 */
using System;

namespace Base
{
    public class Task
    {   
        public AsyncRequest Request = new AsyncRequest();
        protected bool _start;

        public virtual void Start()
        {
            _start = true;
        }

        public virtual void Stop()
        {
            _start = false;
        }

        public virtual void Update()
        { 
        }
     }

    public class CallbackTask:Task
    {
        private Action<AsyncResult> _callback;
        private AsyncResult _result = new AsyncResult();

        public CallbackTask(Action<AsyncResult> callback, Object state)
        {
            _callback = callback;
            _result.AsyncState = state;
        }

        public override void Start()
        {
            if(_callback != null)
            {
                _callback(_result);
                // Cleared after the call, so a second Start does not run the callback again.
                _callback = null;
            }
            Request.IsDone = true;
        }
    }
}
