/*
 * Maps each notification type to the fully qualified, bracketed three-part name of the table it
 * watches; the notifier and the tracked-table check both use this name.
 */
using PrisaZa.BriteFen.Objects.Configurations;

namespace PrisaZa.DatabaseNotifications
{
    /// <summary>
    /// Holds no state; every lookup goes through the static GetFullTableName.
    /// </summary>
    public class NotificationTableTypesDictionary
    {
        private const string Discount        = "[EZ360Sales].[Discount].[Discounts]";
        private const string Employee        = "[EZ360Labor].[Employee].[Employees]";
        private const string Location        = "[EZ360Objects].[Location].[Locations]";
        private const string Payment         = "[EZ360Sales].[Transaction].[Payments]";
        private const string Product         = "[EZ360Sales].[Product].[Products]";
        private const string Register        = "[EZ360Objects].[Register].[Registers]";
        private const string Tax             = "[EZ360Sales].[Transaction].[Taxes]";
        private const string Camera          = "[EZ360Objects].[Camera].[Cameras]";
        private const string ControllerServices = "[EZ360Controllers].[Controller].[ControllerServices]";


        /// <summary>
        /// Get the table name for a notification type
        /// </summary>
        /// <param name="type">Notification type</param>
        /// <returns>DB table name</returns>
        public static string GetFullTableName(DBNotificationType type)
        {
            switch (type)
            {
                case DBNotificationType.DISCOUNT:
                    return Discount;

                case DBNotificationType.EMPLOYEE:
                    return Employee;

                case DBNotificationType.LOCATION:
                    return Location;

                case DBNotificationType.PAYMENT:
                    return Payment;

                case DBNotificationType.PRODUCT:
                    return Product;

                case DBNotificationType.REGISTER:
                    return Register;

                case DBNotificationType.TAX:
                    return Tax;

                case DBNotificationType.CAMERA:
                    return Camera;

                case DBNotificationType.SERVICE_VERSION:
                    return ControllerServices;

                // Any type without a mapping yields null, which reaches the notifier as its table
                // name and never matches a tracked table, so that type's elements get no notifier.
                default:
                    return null;
            }
        }
    }
}
