/*
 * Like the frame-based countdown, but cd is measured in seconds of Time.realtimeSinceStartup,
 * which ignores Time.timeScale, so it keeps running while the game is paused. Update must still be
 * called for it to fire.
 */
using System;
using UnityEngine;

namespace Base
{
    //倒计时,使用现实时间
    public class CountDownTime
    {
        private Action<AsyncResult> _callback;
        public bool IsOver = false;

        private float _cd;
        private bool _timeCounting = false;
        private float _startCDTime;
        private AsyncResult _result = new AsyncResult();

        public CountDownTime(float cd, Action<AsyncResult> callback, object state)
        {
            _cd = cd;
            _callback = callback;
            _result.AsyncState = state;
        }

        public void Start()
        {
            _startCDTime = Time.realtimeSinceStartup;
            _timeCounting = true;
        }

        public void Update()
        {
            // Fires once, on the first Update at least cd seconds after Start; starting at 10.0
            // with cd 2.5, it fires at 12.5 or later.
            if (_timeCounting && Time.realtimeSinceStartup - _startCDTime >= _cd)
            {
                _timeCounting = false;
                if (_callback != null)
                {
                    _callback(_result);
                }
                IsOver = true;
            }
        }
    }
}
