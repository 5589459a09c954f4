/*
 * Names a few SQL error numbers: timeout, network error, broken connection and transport-level
 * error.
 */
namespace PrisaZa.BriteFen.Database
{
    internal static class SQLEXCEPTION
    {
        internal const int TIMEOUT_EXPIRED = -2;
        internal const int NETWORK_ERROR = -1;
        internal const int CONNECTION_IS_BROKEN = 0;
        internal const int TRANSPORT_LEVEL_ERROR = 121;
    }
}
