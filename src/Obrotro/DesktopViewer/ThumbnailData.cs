/*
 * Holds one session window's latest thumbnail image and name. The object owns its image: replacing
 * it disposes the old one, and reads hand out a clone taken under a lock, so a caller's copy is
 * unaffected when the stored image is later replaced or disposed.
 */
using System;
using System.Drawing;


namespace Obrotro.DesktopViewer
{
    public sealed class ThumbnailData : IDisposable
    {
        #region Fields

        private Image internalBitmap;
        private readonly object lockObject = new object ();

        #endregion

        #region Constructors

        public ThumbnailData (MainWindow session, string name, Image thumb)
        {
            SessionWindow = session;
            SessionName = name;
            Bitmap = thumb;
        }

        public ThumbnailData (MainWindow session)
            : this (session, null, null)
        {
        }

        public ThumbnailData (MainWindow session, string name)
            : this (session, name, null)
        {
        }

        public ThumbnailData (MainWindow session, Image thumb)
            : this (session, null, thumb)
        {
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Disposes the held image through the Bitmap setter; the window and name are kept.
        /// </summary>
        public void Dispose ()
        {
            Bitmap = null;
        }

        #endregion

        #region Properties

        public MainWindow SessionWindow { get; private set; }

        public string SessionName { get; private set; }

        public Image Bitmap
        {
            get
            {
                lock (lockObject)
                {
                    // The caller gets a new copy and must dispose it itself; null when no image is
                    // held.
                    return (Bitmap)internalBitmap?.Clone ();
                }
            }
            private set
            {
                lock (lockObject)
                {
                    // The previous image is disposed before the new one is stored, so after
                    // assignment this object owns the passed image.
                    internalBitmap?.Dispose ();
                    internalBitmap = value;
                }
            }
        }

        #endregion

        #region Internal methods

        /// <summary>
        /// Null arguments leave the current image or name unchanged, so an update can change just
        /// one of them.
        /// </summary>
        internal void UpdateThumbnail (Image bitmap, string sessionName)
        {
            if (bitmap != null) { Bitmap = bitmap; }
            if (sessionName != null) { SessionName = sessionName; }
        }

        #endregion
    }
}
