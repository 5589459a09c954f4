/*
 * Creates the logger that ObjectExtension caches for each calling type.
 */
using System;

namespace PrisaZa.DataCaptureNotifications.Logging
{
    public interface ILoggerFactory
    {
        ILog Create(Type type);
    }
}
