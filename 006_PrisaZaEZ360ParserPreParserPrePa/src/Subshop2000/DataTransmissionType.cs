namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Subshop2000
{
    /// <summary>
    /// Enum determines the type of data sent through a server machine
    /// </summary>
    internal enum DataTransmissionType
    {
        /// <summary>
        /// Employees data
        /// </summary>
        Employees,

        /// <summary>
        /// Products data
        /// </summary>
        Products,

        /// <summary>
        /// Unknown data type
        /// </summary>
        Unknown,

        /// <summary>
        /// Store info data
        /// </summary>
        StoreInfo,

        /// <summary>
        /// Product categories data
        /// </summary>
        ProductCategories,

        /// <summary>
        /// Products and categories data
        /// </summary>
        ProductsAndCategories
    }
}
