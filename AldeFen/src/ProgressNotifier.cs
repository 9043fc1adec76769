/*
 * Forwards progress text and counts, and start and stop signals, to subscribed handlers, and skips
 * each raise when nobody listens. The full SetProgress overload remembers what it sent, so the
 * shorter overloads can fill in the missing text or total.
 */
using System;

namespace AldeFen
{
    public class ProgressNotifier
    {
        public delegate void SetProgressHandler(string text, int progress, int total);
        public delegate void StartStopHandler();

        public event SetProgressHandler NotifyProgress;
        public event StartStopHandler NotifyStartProgress;
        public event StartStopHandler NotifyStopProgress;

        /// <summary>
        /// Created on first access, but the constructor is public, so other instances can also
        /// exist.
        /// </summary>
        private static ProgressNotifier instance;
        public static ProgressNotifier Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ProgressNotifier();
                }
                return instance;
            }
        }

        private String lastText = String.Empty;
        private int lastProg = -1;
        private int lastTot = -1;

        public ProgressNotifier()
        {
        }

        /// <summary>
        /// Values are remembered only when a handler is attached, so the shortcut overloads reuse
        /// the last values actually delivered.
        /// </summary>
        public void SetProgress(String text, int progress, int total)
        {
            if (NotifyProgress != null)
            {
                NotifyProgress(text, progress, total);
                lastText = text;
                lastProg = progress;
                lastTot = total;
            }
        }

        public void SetProgress(String text)
        {
            SetProgress(text, 0, 1);
        }

        public void SetProgress(int progress, int total)
        {
            SetProgress(lastText, progress, total);
        }

        /// <summary>
        /// With nothing delivered yet the total is -1 and the text empty, so SetProgress(5) reports
        /// 5 of -1.
        /// </summary>
        public void SetProgress(int progress)
        {
            SetProgress(lastText, progress, lastTot);
        }

        public void StartProgress()
        {
            if (NotifyStartProgress != null)
            {
                NotifyStartProgress();
            }
        }

        public void StopProgress()
        {
            if (NotifyStopProgress != null)
            {
                NotifyStopProgress();
            }
        }
    }
}
