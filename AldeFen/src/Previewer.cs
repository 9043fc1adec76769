/*
 * Produces preview bitmaps in the background. AddPhoto enqueues a photo, a callback and a target
 * size (120x90 when omitted) under a lock. A background listener keeps polling the queue, starting
 * one worker thread per item and joining it, so previews are made one at a time in queue order.
 * The worker passes the bitmap, or null on failure, to the callback through BeginInvoke, so
 * callbacks run on a thread-pool thread rather than the caller's. Dispose aborts both threads.
 */
using System;
using System.Collections;
using System.Threading;
using System.Drawing;

namespace AldeFen
{
    public class Previewer : IDisposable
    {
        public delegate void PreviewLoadedHandler(Bitmap preview);

        /// <summary>
        /// Queue entry that pairs a photo with its callback and requested preview size; nothing
        /// changes it after construction.
        /// </summary>
        private class PreviewQueueItem
        {
            private PreviewLoadedHandler callBack;
            private PhotoImage photo;
            private int w, h;

            public PhotoImage Photo { get { return photo; } }
            public PreviewLoadedHandler CallBack { get { return callBack; } }
            public int Width { get { return w; } }
            public int Height { get { return h; } }

            internal PreviewQueueItem(PhotoImage photo, PreviewLoadedHandler callBack, int w, int h)
            {
                this.photo = photo;
                this.callBack = callBack;
                this.w = w;
                this.h = h;
            }
            internal PreviewQueueItem(PhotoImage photo, PreviewLoadedHandler callBack)
                : this(photo, callBack, 120, 90)
            { }
        }

        private Queue photoQueue;
        private Thread mainThread;
        private Thread workerThread;

        public Previewer()
        {
            photoQueue = new Queue();
            mainThread = new Thread(ImageListener);
            mainThread.IsBackground = true;
            mainThread.Start();
        }

        public void AddPhoto(PhotoImage photo, PreviewLoadedHandler callBack, int w, int h)
        {
            lock (photoQueue)
            {
                photoQueue.Enqueue(new PreviewQueueItem(photo, callBack, w, h));
            }
        }
        public void AddPhoto(PhotoImage photo, PreviewLoadedHandler callBack)
        {
            AddPhoto(photo, callBack, 120, 90);
        }

        public void AddPhoto(string photoFileName, PreviewLoadedHandler callBack, int w, int h)
        {
            // The PhotoImage is created on the caller's thread; only preview rendering is
            // deferred.
            PhotoImage photo = new PhotoImage(photoFileName, false);
            AddPhoto(photo, callBack, w, h);
        }
        public void AddPhoto(string photoFileName, PreviewLoadedHandler callBack)
        {
            AddPhoto(photoFileName, callBack, 120, 90);
        }

        private void ImageLoader()
        {
            PreviewQueueItem item = null;
            Bitmap preview = null;
            // Any exception from dequeuing or rendering is swallowed, so the callback still runs
            // in finally with a null preview.
            try
            {
                lock (photoQueue)
                {
                    item = (PreviewQueueItem)photoQueue.Dequeue();
                }
                PhotoImage photo = item.Photo;

                if (photo != null)
                {
                    preview = photo.GetPreview(item.Width, item.Height);
                }
            }
            catch (Exception e)
            {
                string msg = e.ToString();
            }
            finally
            {
                item.CallBack.BeginInvoke(preview, null, null);
            }
        }

        private void ImageListener()
        {
            // This is a busy wait: the loop polls the queue without sleeping, and it ends only
            // when Dispose aborts the thread or the program ends (it is a background thread).
            while (mainThread.IsAlive)
            {
                if (photoQueue.Count > 0)
                {
                    // Join keeps the listener waiting until this preview is done, so at most one
                    // worker exists for Dispose to abort.
                    workerThread = new Thread(ImageLoader);
                    workerThread.Start();
                    workerThread.Join();
                    workerThread = null;
                }
            }
        }

        public void Dispose()
        {
            // The worker is aborted before the listener, and both references are cleared, so a
            // second Dispose does nothing.
            if (workerThread != null)
            {
                workerThread.Abort();
                workerThread = null;
            }
            if (mainThread != null)
            {
                mainThread.Abort();
                mainThread = null;
            }
        }
    }
}
