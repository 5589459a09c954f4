/*
 * Enumerations that name kinds of database change and database notification. Both are marked with
 * StringEnumConverter, so Json.NET reads and writes them by member name instead of by number.
 * Renaming a member therefore changes the JSON, while reordering only changes the numbers
 * underneath.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace PrisaZa.BriteFen.Objects.Configurations
{
    /// <summary>
    /// Specify changes in data base
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum DBChangeType
    {
        /// <summary>
        /// First member, so it has the value 0 and is what an unset field of this type holds.
        /// </summary>
        UNKNOWN,
        DISCOUNT,
        EMPLOYEE,
        LOCATION,
        PAYMENT,
        PRODUCT,
        REGISTER,
        TAX,
        INSTANCE,
        INSTANCE_LOCATION,
        INSTANCE_ORGANIZATION,
        INSTANCE_PARAMETER,
        INSTANCE_VALIDITY_TIME
    }

    /// <summary>
    /// Specify changes in data base
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum DBNotificationType
    {
        /// <summary>
        /// Value 0 and therefore the default for an uninitialised DBNotificationType.
        /// </summary>
        UNKNOWN,
        DISCOUNT,
        EMPLOYEE,
        LOCATION,
        PAYMENT,
        PRODUCT,
        REGISTER,
        TAX,
        /// <summary>
        /// CAMERA and SERVICE_VERSION appear only in the notification enum, not in DBChangeType.
        /// </summary>
        CAMERA,
        SERVICE_VERSION
    }
}
