using System;

namespace PrisaZa.EZ360DataInterface.Objects.Synchronization
{
    /// <summary>Synchronization identity class that defines where synchronization data must go into.
    /// <code>
    /// {DatabaseName}.dbo.{TableName}
    /// {KeyColumnName}
    /// </code>
    /// </summary>
    public class SyncTableIdentity
    {
        /// <summary>Gets or sets the name of the database.</summary>
        /// <value>The name of the database.</value>
        public string DatabaseName { get; set; }

        /// <summary>Gets or sets the name of the table.</summary>
        /// <value>The name of the table.</value>
        public string TableName { get; set; }

        ///<summary>Gets the name of the object.</summary>
        ///<value>The name of the object.</value>
        public string ObjectName { get { return this.DatabaseName + "." + this.TableName; } }

        ///<summary>Gets the name of the result.</summary>
        ///<value>The name of the result consisting of parser and type composition.</value>
        public string ResultName { get { return Enum.GetName(typeof(XParserType), this.Parser) + " " + Enum.GetName(typeof(XRequestType), this.Type); } }

        /// <summary>Gets or sets the name of the key column.</summary>
        /// <value>The name of the key column.</value>
        public string KeyColumnName { get; set; }

        /// <summary>Gets id of the last processed entry.</summary>
        /// <value>The ID of processed entry.</value>
        public long ProcessingID { get; set; }

        ///<summary>Gets type of X request type.</summary>
        ///<value>Type of X request.</value>
        public XRequestType Type { get; set; }

        ///<summary>Gets type of X request parser.</summary>
        ///<value>Type of X request parser.</value>
        public XParserType Parser { get; set; }

        /// <summary>Gets or sets last processing date.</summary>
        /// <value>Date of the last processing date.</value>
        public DateTime? ProcessingDate { get; set; }

        /// <summary>Gets or sets the type of the synchronization. This is the new value (ccommunications.BO_T_SynchronizationFile.SynchronizationTypeKey).</summary>
        /// <value>The type of the synchronization.</value>
        public string SynchronizationType { get; set; }

        /// <summary>Gets or sets the target interface API used for StoreProcess execution. This is the new value (ccommunications.BO_T_SynchronizationFile.TargetInterfaceApi).</summary>
        /// <value>The target interface API.</value>
        public string TargetInterfaceApi { get; set; }

        /// <summary>Returns a <see cref="System.String"/> that represents this instance.</summary>
        /// <returns>A <see cref="System.String"/> that represents this instance.</returns>
        public override string ToString()
        {
            // ObjectName joins the two parts with a dot, so "Db" and "Orders" give "Db.Orders".
            // ResultName uses Enum.GetName, which gives null for a value with no named member.
            // That null joins as empty text and leaves a stray space in the name.
            return String.Format("{0}. Parser type: {1}", ObjectName, ResultName);
        }
    }
}
