/*
 * Carries a thumbnail change: an Update with the changed entry, or an Add or Remove with a new
 * entry that holds only the session window.
 */
using System;


namespace Obrotro.DesktopViewer
{
    internal class ThumbnailEventArgs : EventArgs
    {
        #region Constructors

        public ThumbnailEventArgs (ThumbnailData data)
        {
            State = ThumbnailState.Update;
            Data = data;
        }

        /// <summary>
        /// The new entry has a null name and no image.
        /// </summary>
        public ThumbnailEventArgs (ThumbnailState state, MainWindow session)
        {
            Data = new ThumbnailData (session);
            State = state;
        }

        #endregion

        #region Properties

        public ThumbnailData Data { get; private set; }

        public ThumbnailState State { get; private set; }

        #endregion
    }
}
