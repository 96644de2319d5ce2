/*
 * Reports animation progress from 0 to 1 over Duration seconds. Start records the start time and
 * starts a WinForms timer. On each tick, the elapsed time is divided by Duration, passed through
 * the optional easing function, clamped to [0, 1] and raised as Tick. Once Duration is reached,
 * the fraction is pinned at the end and the timer stops. A last Tick then fires, followed by
 * Finished. The static easing helpers are meant for SetEasingFunction.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Obrotro.DesktopViewer
{
    public class VaryTimer : Component
    {
        private IContainer components;
        private EasingFunction EaseTransform;
        private DateTime StartTime;
        private Timer timer;

        public VaryTimer()
        {
            InitializeComponent();
        }

        public VaryTimer(IContainer container)
            : this()
        {
            // Adding the component to the container lets the container's disposal dispose it.
            container.Add(this);
        }

        public double Duration { get; set; } = 1;

        public void Start()
        {
            // Calling Start again restarts the progress from zero.
            StartTime = DateTime.Now;
            timer.Start();
        }

        public void Stop()
        {
            timer.Stop();
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            var finished = false;
            var secondsElapsed = (DateTime.Now - StartTime).TotalSeconds;
            if (secondsElapsed >= Duration)
            {
                // For example, with Duration 1 a tick at 1.013 s is capped to 1, so the last raw
                // fraction is exactly 1.0.
                secondsElapsed = Duration;
                Stop();
                finished = true;
            }

            var val = secondsElapsed/Duration;
            if (EaseTransform != null)
            {
                val = EaseTransform(val);
                // Keeps custom easing results in range, so 1.2 becomes 1. No clamp is applied when
                // there is no easing function.
                val = Math.Max(Math.Min(val, 1), 0);
            }

            OnTick(val);

            // Tick is raised before Finished, so handlers see the final value first.
            if (finished)
            {
                OnFinished();
            }
        }

        protected virtual void OnTick(double val)
        {
            Tick?.Invoke(this, new VaryTimerTickEventArgs(val));
        }

        protected virtual void OnFinished()
        {
            Finished?.Invoke(this, new EventArgs());
        }

        public event EventHandler<VaryTimerTickEventArgs> Tick;
        public event EventHandler Finished;

        // Easing Functions

        // Simple linear tweening - no easing.
        public static double EaseInLinear(double val)
        {
            return val;
        }

        public static double EaseOutLinear(double val)
        {
            // Runs from 1 down to 0 as val goes from 0 to 1.
            return EaseInLinear(1 - val);
        }

        /// <summary>
        /// Eases in and out: t=0.25 gives 0.125, t=0.5 gives 0.5 from both branches, and t=0.75
        /// gives 0.875.
        /// </summary>
        public static double EaseInSqr(double t)
        {
            if (t < 0.5)
            {
                return 2*t*t;
            }
            return 1 - 2*((1 - t)*(1 - t));
        }

        public static double EaseOutSqr(double val)
        {
            // Mirrored curve that starts at 1 and ends at 0.
            return EaseInSqr(1 - val);
        }

        public void SetEasingFunction(EasingFunction func)
        {
            EaseTransform = func;
        }

        #region Component Designer generated code

        /// <summary>
        /// Disposing components also disposes the timer, which InitializeComponent creates inside
        /// it with a 20 ms interval.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        ///     Required method for Designer support - do not modify
        ///     the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            timer = new Timer(components);
            timer.Interval = 20;
            timer.Tick += timer_Tick;
        }

        #endregion
    }

    public class VaryTimerTickEventArgs : EventArgs
    {
        public VaryTimerTickEventArgs(double val)
        {
            Val = val;
        }

        public double Val { get; set; }
    }
}
