/*
 * Enumerations naming databases, write operations and selection options; members carry implicit
 * int values counting up from zero in declaration order.
 */
namespace PrisaZa.BriteFen.Database
{
    public enum DBID : int
    {
        /// <summary>
        /// Being zero, UNKNOWN is the value an unset DBID field or default(DBID) holds.
        /// </summary>
        UNKNOWN,
        ACCESS,
        ALERTS,
        APPLICATIONS,
        ARCHIVE,
        ASR,
        COMMUNICATION,
        CONTROLLERS,
        INTERFACES,
        LABOR,
        OBJECTS,
        OLAP,
        SALES,
        SYSTEM,
        REPORTS,
        EZPOSPARSER,
        VIDEO
    }

    public enum DBOperation : int
    {
        UNKNOWN,
        INSERT,
        UPDATE,
        DELETE
    }

    public enum DBOption : int
    {
        BY_IDS,
        BY_CONTROLLERS_IDS,
        BY_LOCATIONS_IDS,
        BY_INSTANCES_IDS
    }
}
