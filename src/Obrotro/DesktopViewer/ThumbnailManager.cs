/*
 * Keeps one thumbnail entry per added session window and forwards changes through
 * ThumbnailUpdateAvailable. Add subscribes to the window's ThumbnailChange and announces the
 * window. Each change is matched to a stored entry by window reference, copied into it, and
 * re-announced as an Update carrying that stored entry. Remove unsubscribes, disposes the entry's
 * image and announces the removal.
 */
using System;
using System.Collections.Generic;


namespace Obrotro.DesktopViewer
{
    public class ThumbnailManager
    {
        #region Fields

        private readonly IList<ThumbnailData> sessions = new List<ThumbnailData> ();
        private readonly object arrayLock = new object ();

        #endregion

        #region Events

        internal event EventHandler<ThumbnailEventArgs> ThumbnailUpdateAvailable;

        private void OnThumbnailUpdateAvailable (ThumbnailEventArgs e)
        {
            if (ThumbnailUpdateAvailable != null) { ThumbnailUpdateAvailable (this, e); }
        }
        #endregion

        #region Private members

        /// <summary>
        /// Only the first entry for the window is updated, outside arrayLock. Reading
        /// eventArgs.Data.Bitmap takes a clone, so the stored entry owns its own copy, and a change
        /// without an image keeps the previous one.
        /// </summary>
        private void ThumbnailHasChanged (Object sender, ThumbnailEventArgs eventArgs)
        {
            ThumbnailData changedData = null;
            lock (arrayLock)
            {
                foreach (ThumbnailData data in sessions)
                {
                    if (eventArgs.Data.SessionWindow == data.SessionWindow)
                    {
                        changedData = data;
                        break;
                    }
                }
            }

            if (changedData != null)
            {
                // Update the thumbnail list
                changedData.UpdateThumbnail (eventArgs.Data.Bitmap, eventArgs.Data.SessionName);

                // Send the changes
                ThumbnailEventArgs args = new ThumbnailEventArgs (changedData);
                OnThumbnailUpdateAvailable (args);
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Adding the same window twice creates two entries and two subscriptions.
        /// </summary>
        public void Add (MainWindow sessionWindow)
        {
            // Subscribe to the session window event
            sessionWindow.ThumbnailChange += ThumbnailHasChanged;

            // Add the new session into the list
            ThumbnailData newData = new ThumbnailData (sessionWindow, "", null);
            lock (arrayLock)
            {
                sessions.Add (newData);
            }

            // Send the changes
            ThumbnailEventArgs args = new ThumbnailEventArgs (ThumbnailState.Add, sessionWindow);
            OnThumbnailUpdateAvailable (args);
        }

        public void Remove (MainWindow sessionWindow)
        {
            // Unsubscribe to the session window event
            sessionWindow.ThumbnailChange -= ThumbnailHasChanged;

            // Remove the session from the list
            lock (arrayLock)
            {
                // The list is changed inside foreach, but return follows at once, so the
                // enumerator is never advanced afterwards. The Remove event is raised while
                // arrayLock is still held.
                foreach (ThumbnailData p in sessions)
                {
                    if (p.SessionWindow == sessionWindow)
                    {
                        sessions.Remove (p);
                        p.Dispose ();

                        // Send the changes
                        ThumbnailEventArgs args = new ThumbnailEventArgs (ThumbnailState.Remove, sessionWindow);
                        OnThumbnailUpdateAvailable (args);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Returns a new list, so callers can enumerate without the lock; the entries themselves
        /// are shared, not copied.
        /// </summary>
        public List<ThumbnailData> getAllThumbnails ()
        {
            List<ThumbnailData> list = new List<ThumbnailData> ();
            lock (arrayLock)
            {
                foreach (ThumbnailData p in sessions)
                {
                    list.Add (p);
                }
            }
            return list;
        }

        #endregion
    }
}
