/*
 * Tests the Model and View registries, the per-type singleton, and the frame and time countdowns.
 * Counter is a mediator that observes data ids 10 and 11, records each id it is notified of, and
 * can unregister itself while being notified. Errors go through Framework.ErrorLogEvent, which the
 * test replaces with a list and clears again at the end.
 */
using System.Collections.Generic;
using System.Threading;
using Base;
using UnityEngine;
using Xunit;

namespace Base.Tests
{
    class Counter : Mediator
    {
        public List<int> Notified = new List<int>();
        public bool LeavesWhenNotified;

        public Counter(int id) : base(id)
        {
        }

        /// <summary>
        /// Only ids 10 and 11 reach a Counter; the Notify on id 12 below reaches neither mediator.
        /// </summary>
        public override List<int> ObserveDataIDs() => new List<int> { 10, 11 };
        public override void OnNotified(int dataID)
        {
            Notified.Add(dataID);
            if (LeavesWhenNotified)
                Framework.View.UnregisterMediator(Id);
        }
    }

    public class FrameworkTests
    {
        [Fact]
        public void ModelAndViewRegisterDataAndNotifyObservingMediators()
        {
            var errors = new List<string>();
            Framework.ErrorLogEvent = errors.Add;
            Framework.Init();
            var score = new Data(10);
            Framework.Model.RegisterData(score);
            // A duplicate data id and, below, a duplicate mediator id each log one error, two in
            // all, and the first registration stays.
            Framework.Model.RegisterData(new Data(10));
            var observer = new Counter(1);
            var other = new Counter(2);
            Framework.View.RegisterMediator(observer);
            Framework.View.RegisterMediator(other);
            Framework.View.RegisterMediator(new Counter(1));
            Assert.Equal(2, errors.Count);
            Assert.Same(score, Framework.Model.GetData(10));

            score.Notify();
            new Data(12).Notify();
            Framework.View.UnregisterMediator(2);
            // Data(11) was never registered, yet its Notify reaches the observer, so notification
            // goes by id. The second mediator was already removed and misses it.
            new Data(11).Notify();
            Assert.Equal(new[] { 10, 11 }, observer.Notified);
            Assert.Equal(new[] { 10 }, other.Notified);

            Framework.View.UnregisterMediator(1);
            var leaver = new Counter(3) { LeavesWhenNotified = true };
            Framework.View.RegisterMediator(leaver);
            // The leaver is registered before the observer and removes itself inside its own
            // notification. The observer still gets both notifies, so a removal during a notify
            // does not skip the next mediator.
            Framework.View.RegisterMediator(observer);
            score.Notify();
            score.Notify();
            Assert.Equal(new[] { 10 }, leaver.Notified);
            Assert.Equal(new[] { 10, 11, 10, 10 }, observer.Notified);

            Framework.Model.UnregisterData(10);
            Assert.Null(Framework.Model.GetData(10));
            Framework.ErrorLogEvent = null;
        }

        class Settings
        {
        }

        class Options
        {
        }

        [Fact]
        public void TSingletonGivesOneInstancePerType()
        {
            Assert.Same(TSingleton<Settings>.Instance, TSingleton<Settings>.Instance);
            Assert.NotSame(TSingleton<Settings>.Instance, TSingleton<Options>.Instance);
        }

        [Fact]
        public void CountDownsEndAfterTheirFramesOrTime()
        {
            var ended = new List<object>();
            // The frame countdown ends on the third frame, after two are shown to be too few. The
            // time countdown is 0.05 s, and the 60 ms sleep passes it.
            var frames = new CountDownFrame(3, r => ended.Add(r.AsyncState), "frames");
            var time = new CountDownTime(0.05f, r => ended.Add(r.AsyncState), "time");
            frames.Start();
            time.Start();
            for (int i = 0; i < 2; i++)
            {
                Engine.RunFrame();
                frames.Update();
            }
            time.Update();
            Assert.False(frames.IsOver || time.IsOver);
            Engine.RunFrame();
            frames.Update();
            // Update is called twice after the end, and the ended list must hold each callback
            // once, frames first.
            frames.Update();
            Assert.True(frames.IsOver);
            Thread.Sleep(60);
            time.Update();
            time.Update();
            Assert.True(time.IsOver);
            Assert.Equal(new[] { "frames", "time" }, ended);
        }
    }
}
