/*
 * Counts game frames from Start and, once cd frames have passed, calls the callback once with an
 * AsyncResult carrying the given state and sets IsOver. The owner must call Update every frame.
 */
using System;
using UnityEngine;

namespace Base
{
    //倒计时,使用游戏帧
    public class CountDownFrame
    {
        private Action<AsyncResult> _callback;
        public bool IsOver = false;

        private int _cd;
        private bool _frameCounting = false;
        private int _startCDFrame;
        private AsyncResult _result = new AsyncResult();

        public CountDownFrame(int cd, Action<AsyncResult> callback, object state)
        {
            _cd = cd;
            _callback = callback;
            _result.AsyncState = state;
        }

        public void Start()
        {
            _startCDFrame = Time.frameCount;
            _frameCounting = true;
        }

        public void Update()
        {
            // Starting at frame 100 with cd 3, it fires on the first Update at frame 103 or later.
            // With cd 0 it fires on the first Update after Start.
            if (_frameCounting && Time.frameCount - _startCDFrame >= _cd)
            {
                _frameCounting = false;
                if (_callback != null)
                {
                    _callback(_result);
                }
                IsOver = true;
            }
        }
    }
}
