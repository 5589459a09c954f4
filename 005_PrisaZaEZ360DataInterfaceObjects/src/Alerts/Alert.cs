using System;

namespace PrisaZa.EZ360DataInterface.Objects.Alerts
{
    /// <summary>
    /// Representa una instancia de la alerta.
    /// </summary>
    public class Alert
    {
        /// <summary>
        /// Identificador único de la alerta en la base de datos del EZ360
        /// </summary>
        public long AlertID { get; set; }
        /// <summary>
        /// Id de la tabla Instance
        /// </summary>
        public long InstanceID { get; set; }
        /// <summary>
        /// Id de la tabla InstanceDefinition
        /// </summary>
        public long DefinitionID { get; set; }
        /// <summary>
        /// Id de la tabla DemBusinessDay. Es requerido si se manda la fecha 
        /// </summary>
        public int BusinessDayKey { get; set; }
        /// <summary>
        /// Id de la tabla DimBusinessTime. Es requerido si se manda la fecha
        /// </summary>
        public short BusinessTimeKey { get; set; }
        /// <summary>
        /// Id de la tabla DimBusinessExtTime. Es requerido si se manda la fecha
        /// </summary>
        public short? BusinessTimeExtKey { get; set; }
        /// <summary>
        /// Fecha de la alerta. si no se manda se usa la fecha actual
        /// </summary>
        public DateTime Date { get; set; }
        /// <summary>
        /// Id de la tabla Locations
        /// </summary>
        public long LocationID { get; set; }
        /// <summary>
        /// Id de la tabla Controllers
        /// </summary>
        public long? ControllerID { get; set; }
        /// <summary>
        /// Id de la tabla Transactions
        /// </summary>
        public long? TransactionID { get; set; }
        /// <summary>
        /// Id de la tabla Registers
        /// </summary>
        public long? RegisterID { get; set; }
        /// <summary>
        /// Id de la tabla Cameras
        /// </summary>
        public long? CameraID { get; set; }
        /// <summary>
        /// Id de la tabla Sensors
        /// </summary>
        public long? SensorID { get; set; }
        /// <summary>
        /// Id del empleado
        /// </summary>
        public long? EmployeeID { get; set; }
        /// <summary>
        /// Id de la tabla QueueTypes
        /// </summary>
        public long? QueueTypeID { get; set; }
        /// <summary>
        /// Texto que sera incluido dentro del campo alert del notification de la alerta.
        /// </summary>
        public string Value { get; set; }
        /// <summary>
        /// Estado de la alerta. A (active), C (cleared), I (incident)
        /// </summary>
        public char Status { get; set; }
        /// <summary>
        /// Fecha en que se creo la alerta. Si no se manda se toma la fecha del sistema.
        /// </summary>
        public DateTime CreatedOn { get; set; }
        /// <summary>
        /// Id de la tabla login para identificar quien creo la alerta
        /// </summary>
        public long CreatedBy { get; set; }
        /// <summary>
        /// Fecha de la ultima modificación
        /// </summary>
        public DateTime? ModifiedOn { get; set; }
        /// <summary>
        /// Id del login del ultimo usuario que modifico la alerta.
        /// </summary>
        public long? ModifiedBy { get; set; }
    }
}
