/*
 * Event data that QueryChangeNotifier raises for a data change. It carries the notification's
 * info, source and type, converted to this library's enums. The properties are set only through
 * the constructor.
 */
using System;

namespace PrisaZa.DataCaptureNotifications.Model
{
    [Serializable]
    public class ChangeEventArgs : EventArgs
    {
        #region Constructor

        public ChangeEventArgs(ChangeInfo info, ChangeSource source, ChangeType type)
        {
            Info = info;
            Source = source;
            Type = type;
        }

        #endregion //Constructor

        #region Properties

        public ChangeInfo Info { get; private set; }

        public ChangeSource Source { get; private set; }

        public ChangeType Type { get; private set; }

        #endregion //Properties
    }
}
