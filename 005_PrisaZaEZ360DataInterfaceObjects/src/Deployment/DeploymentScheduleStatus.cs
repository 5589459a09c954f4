namespace PrisaZa.EZ360DataInterface.Objects.Deployment
{
    /// <summary>
    /// Devuelve estado de la programación
    /// </summary>
    public enum DeploymentScheduleStatus : long
    {
        /// <summary>
        /// Unknown
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// Actualmente en curso el despliegue en un controlador
        /// </summary>
        InProgress = 1,
        /// <summary>
        /// Problema en el despliegue de la actualization
        /// </summary>
        Error = 2,
        /// <summary>
        /// Despliegue completado
        /// </summary>
        Completed = 3,
        /// <summary>
        /// Despliegue en reintento
        /// </summary>
        Retry = 4,
        /// <summary>
        /// Esperando el despliegue por eyeware
        /// </summary>
        Pending = 5,
        /// <summary>
        /// Error en el programador del despligue
        /// </summary>
        SchedulerError = 6,
        /// <summary>
        /// Error en el despliegue
        /// </summary>
        DeploymentError = 7,
        /// <summary>
        /// Deployment skipped
        /// </summary>
        Skipped = 8
    }
}
