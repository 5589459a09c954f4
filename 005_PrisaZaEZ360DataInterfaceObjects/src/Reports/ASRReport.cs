/*
 * Holds one report with its IDs, key, location keys, status, category texts, result paths and
 * timestamps. The constructor fills both collections with empty instances, so ToString can read
 * their Count right after construction.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace PrisaZa.EZ360DataInterface.Objects.Reports
{
  public class ASRReport
  {
    public ASRReport()
    {
      this.LocationKeys = new Collection<ReportLocationKey>();
      this.Paths = new Collection<ReportPath>();
    }

    public long ReportID { get; set; }

    public long KeyID { get; set; }

    public long TypeID { get; set; }

    public long StatusID { get; set; }
    
    /// <summary>
    /// Key and Status are objects that sit beside KeyID and StatusID; this class does not keep each
    /// pair in agreement.
    /// </summary>
    public ReportKey Key { get; set; }

    public ICollection<ReportLocationKey> LocationKeys { get; set; }

    public ReportStatus Status { get; set; }
    
    public String Category { get; set; }

    public String Subcategory { get; set; }

    public String Details { get; set; }
    
    public ICollection<ReportPath> Paths { get; set; }

    public DateTime CreatedOn { get; set; }

    public DateTime? ModifiedOn { get; set; }

    public DateTime? ExecutedOn { get; set; }

    #region Overrides of Object

    /// <summary>Returns a <see cref="System.String"/> that represents this instance.</summary>
    /// <returns>A <see cref="System.String"/> that represents this instance.</returns>
    public override string ToString()
    {
      // Key and Status are formatted through their own ToString, and a null value prints as empty.
      // The two collections appear only as counts, and setting either one to null later makes this
      // call throw. Example: one location key and no paths give LocationKeys=[1], Paths=[0].
      return String.Format(
        "[{0}: Key={1}, Status={2}, Category={3}, Subcategory={4}, LocationKeys=[{5}], Paths=[{6}], CreatedOn={7}, ModifiedOn={8}, ExecutedOn={9}]",
        this.GetType().Name,
        Key,
        Status,
        Category,
        Subcategory,
        LocationKeys.Count,
        Paths.Count,
        CreatedOn,
        ModifiedOn, 
        ExecutedOn);
    }

    #endregion
  }
}
