using System;

namespace PrisaZa.EZ360DataInterface.Objects
{
    /// <summary>Base class for SDK object .</summary>
    public class DictionaryEntity
    {
        /// <summary>Gets or sets the <b>ID</b>.</summary>
        /// <value>The <b>ID</b>.</value>
        public long Id { get; set; }

        /// <summary>Gets or sets the <b>name</b>.</summary>
        /// <value>The <b>name</b>.</value>
        public string Name { get; set; }

        /// <summary>Gets or sets the display name.</summary>
        /// <value>The display name.</value>
        public string DisplayAs { get; set; }

        /// <summary>Gets or sets the create user.</summary>
        /// <value>The create user.</value>
        public long CreatedBy { get; set; }

        /// <summary>Gets or sets the modified user.</summary>
        /// <value>The modified user.</value>
        public Nullable<long> ModifiedBy { get; set; }

        /// <summary>Gets or sets the create date.</summary>
        /// <value>The create date.</value>
        public DateTime CreatedOn { get; set; }

        /// <summary>Gets or sets the modified date.</summary>
        /// <value>The modified date.</value>
        public Nullable<DateTime> ModifiedOn { get; set; }
    }
}
