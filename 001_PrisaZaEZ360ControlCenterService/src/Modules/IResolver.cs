namespace PrisaZa.EZ360ControlCenterService.DataModel.Modules
{
    /// <summary>
    /// CC service Module
    /// </summary>
    public interface ICCSModule
    {
        /// <summary>
        /// Name property
        /// </summary>
        string Name { get; }
    }

    /// <summary>
    /// Interface for generic string resolver
    /// </summary>
    public interface IResolver
    {
        /// <summary>
        /// Resolver name
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Resolve string function
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        string Resolve(params object[] args);
    }
}
