/*
 * A timer that advances only when its owner calls UpdateTiming or TickTiming, and both do nothing
 * unless BeginTiming, ContinueTiming or RestartTiming has set _startTiming. SaveTiming fires on
 * every advancing call, and TimingHandler signals reaching the end.
 */
using UnityEngine;

namespace CalbeTor
{
    public class Timing
    {
        //提供计时时间
        private bool _startTiming;
        private float _currTime;
        private float _endTime;
        private float _timePeriod;

        //计时事件的委托
        public delegate void TimingListener();

        public delegate void SetTiming();


        //计时事件
        public event TimingListener TimingHandler;
        public event SetTiming SaveTiming;

        //计时器类的构造函数
        public Timing()
        {
        }
        /// <summary>
        /// The parameterless constructor leaves the end time at 0, so without ResetEndTime the
        /// first UpdateTiming already reaches the end.
        /// </summary>
        public Timing (float second)
        {
            _currTime = 0;
            _endTime = second;
        }

        /// <summary>
        /// 开始计时
        /// </summary>
        public void BeginTiming()
        {
            _startTiming = true;
        }

        /// <summary>
        /// 终止计时
        /// </summary>
        public void StopTiming()
        {
            _startTiming = false;
        }

        /// <summary>
        /// 重置计时
        /// </summary>
        public void ResetTiming()
        {
            _startTiming = false;
            _currTime = 0;
        }
        public float CurrTime
        {
            get { return _currTime; }
            set { _currTime = value; }
        }

        public void PauseTiming()
        {
            _startTiming = false;
        }

        public bool IfTimingPause()
        {
            // Returns true whenever the timer is not running, including before it ever started.
            if (_startTiming)
            {
                return false;
            }

            return true;
        }

        public void ContinueTiming()
        {
            _startTiming = true;
        }

        public void RestartTiming()
        {
            _startTiming = true;
            _currTime = 0;
        }

        /// <summary>
        /// 设置结束时间
        /// </summary>
        /// <param name="newEndTime"></param>
        public void ResetEndTime(float newEndTime)
        {
            _endTime = newEndTime;
        }

        /// <summary>
        /// 帧更新
        /// </summary>
        public void UpdateTiming(float deltaTime)
        {
            if (_startTiming)
            {
                _currTime += deltaTime;

                if (SaveTiming != null)
                {
                    SaveTiming();
                }

                // With end 3, time 2.9 and delta 0.2, the time becomes 3.1 and is clamped to 3.
                // SaveTiming fires twice this call and TimingHandler once. Since the timer keeps
                // running, every later call clamps and fires both again until it is stopped.
                if (CurrTime >= _endTime)
                {
                    _currTime = _endTime;

                    if (SaveTiming != null)
                    {
                        SaveTiming();
                    }

                    if (TimingHandler != null)
                    {
                        TimingHandler();
                    }
                }
            }
        }

        //数值跳动类型
        public void TickTiming(float deltaTime)
        {
            if (_startTiming)
            {
                // Each call steps by one frame at Application.targetFrameRate rather than by
                // deltaTime, and fires TimingHandler with no end-time check.
                _currTime += 1.0f / Application.targetFrameRate;

                if (SaveTiming != null)
                {
                    SaveTiming();
                }

                if (TimingHandler != null)
                {
                    TimingHandler();
                }
            }
        }
    }
}
