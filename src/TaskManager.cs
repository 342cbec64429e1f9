/*
 * Runs queued tasks strictly one after another and reports overall progress in Request.Progress as
 * the completed tasks plus the running task's share.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Base
{
    //仅同一时间执行一个task
    public class TaskManager
    {
        public AsyncRequest Request = new AsyncRequest();
        public float Progress;

        private Queue<Task> _tasks = new Queue<Task>();
        private Task _curTask;
        private float _totalCount;
        private int _completedCount;

        public void AddTask(Task task)
        {
            _tasks.Enqueue(task);
        }

        public void ClearTasks()
        {
            foreach (Task task in _tasks)
            {
                task.Stop();
            }
            _tasks.Clear();
            // The running task is dropped without Stop being called on it; only the queued tasks
            // are stopped.
            _curTask = null;
            _totalCount = 0;
            _completedCount = 0;
        }

        public bool IsDone()
        {
            // True only when nothing is queued and there is either no current task or it has
            // finished.
            return _tasks.Count == 0 && (_curTask == null || _curTask.Request.IsDone);
        }

        public void Start()
        {
            Progress = 0;
            // The total is taken from the queue at this moment and fixes the denominator used by
            // Update.
            _totalCount = _tasks.Count;
            _completedCount = 0;
            Request.Progress = 0;
            Request.IsDone = false;
            if (_tasks.Count > 0){
                if(_curTask == null || _curTask.Request.IsDone) {
                    _curTask = _tasks.Dequeue();
                    _curTask.Start();
                }
            }
        }
    
        public void Stop()
        {
            Progress = 0;
            if (_curTask != null){
                if (!_curTask.Request.IsDone)
                {
                    _curTask.Stop();
                }
            }
            // Unlike ClearTasks, this keeps the current task reference and the counters.
            _tasks.Clear();
        }

        public void Update()
        {
            if (_curTask == null && _tasks.Count == 0)
            {
                return;
            }

            if (_curTask != null)
            {
                // A finished task is cleared on one call, and the next one is dequeued on the
                // following call.
                if (_curTask.Request.IsDone)
                {
                    _curTask = null;
                    _completedCount++;
                    Request.Progress = _completedCount / _totalCount;
                    Request.IsDone = _tasks.Count == 0;
                }
                else
                {
                    _curTask.Update();
                    // Example: with 4 tasks, 1 completed and the current one at 0.5, progress is
                    // 1/4 + 0.5/4 = 0.375; _totalCount is a float, so the division is not
                    // truncated.
                    Request.Progress = _completedCount / _totalCount + (_curTask.Request.Progress / _totalCount);
                }
                return;
            }

            if (_tasks.Count > 0)
            {
                _curTask = _tasks.Dequeue();
                _curTask.Start();
            }
        }


        public Task[] GetTasks()
        {
            return _tasks.ToArray();
        }

        public float GetCurTaskProgress()
        {
            if  (_curTask == null)
            {
                return 0;
            }
            else
            {
                return _curTask.Request.Progress;
            }
        }
    }
}
