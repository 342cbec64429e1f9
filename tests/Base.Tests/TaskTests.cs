/*
 * Tests TaskManager, which runs queued tasks one at a time in order and keeps an overall progress
 * value. TwoStepTask logs its start, adds 0.5 progress on each Update, and records whether Stop
 * was called. The tests trace how progress grows per manager update and check that Stop and
 * ClearTasks stop both the running and the queued tasks.
 */
using System.Collections.Generic;
using Base;
using Xunit;

namespace Base.Tests
{
    /// <summary>A task that finishes on its second Update, halfway after the first.</summary>
    class TwoStepTask : Task
    {
        public List<string> Log;
        public string Name;
        public bool Stopped;

        public override void Start()
        {
            base.Start();
            Log.Add("start " + Name);
        }

        public override void Stop()
        {
            Stopped = true;
            base.Stop();
        }

        public override void Update()
        {
            // Progress goes 0.5, then 1, so IsDone is set on the task's second Update.
            Request.Progress += 0.5f;
            Request.IsDone = Request.Progress >= 1f;
        }
    }

    public class TaskTests
    {
        [Fact]
        public void TaskManagerRunsTasksOneAtATimeInQueueOrder()
        {
            var log = new List<string>();
            var tm = new TaskManager();
            tm.AddTask(new CallbackTask(r => log.Add("callback " + r.AsyncState), "a"));
            tm.AddTask(new TwoStepTask { Log = log, Name = "b" });
            tm.AddTask(new TwoStepTask { Log = log, Name = "c" });
            tm.AddTask(new TwoStepTask { Log = log, Name = "d" });

            tm.Start();
            // The callback task runs inside Start, before any Update.
            Assert.Equal(new[] { "callback a" }, log);
            tm.Update();
            // One of four tasks is done: 1/4 = 0.25. The second update starts b, the third moves b
            // to 0.5, giving 0.25 + 0.5/4 = 0.375.
            Assert.Equal(0.25f, tm.Request.Progress);
            tm.Update();
            tm.Update();
            Assert.Equal(new[] { "callback a", "start b" }, log);
            Assert.Equal(0.25f + 0.5f / 4, tm.Request.Progress);
            Assert.Equal(0.5f, tm.GetCurTaskProgress());
            tm.Update();
            tm.Update();
            // The fourth update brings b to 1 and the fifth records it, so two tasks of four gives
            // 0.5. Each TwoStepTask takes four manager updates, so eight more finish c and d.
            Assert.Equal(0.5f, tm.Request.Progress);
            Assert.False(tm.IsDone() || tm.Request.IsDone);
            for (int i = 0; i < 8; i++)
                tm.Update();
            Assert.Equal(new[] { "callback a", "start b", "start c", "start d" }, log);
            Assert.Equal(1f, tm.Request.Progress);
            Assert.True(tm.IsDone() && tm.Request.IsDone);
        }

        [Fact]
        public void ClearTasksAndStopStopQueuedTasks()
        {
            var log = new List<string>();
            var tm = new TaskManager();
            var running = new TwoStepTask { Log = log, Name = "a" };
            var queued = new TwoStepTask { Log = log, Name = "b" };
            tm.AddTask(running);
            tm.AddTask(queued);
            tm.Start();
            // Stop stops the running task and empties the queue, so later updates never start b.
            tm.Stop();
            Assert.True(running.Stopped);
            Assert.Empty(tm.GetTasks());
            for (int i = 0; i < 4; i++)
                tm.Update();
            Assert.Equal(new[] { "start a" }, log);

            var next = new TwoStepTask { Log = log, Name = "c" };
            tm.AddTask(next);
            // ClearTasks stops each queued task, and the manager then reports done.
            tm.ClearTasks();
            Assert.True(next.Stopped);
            Assert.True(tm.IsDone());
        }
    }
}
