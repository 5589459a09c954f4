/*
 * Identifies one location of a report by environment ID text, numeric ID and GUID. ReportID is
 * nullable, and ToString leaves it out.
 */
using System;

namespace PrisaZa.EZ360DataInterface.Objects.Reports
{
  public class ReportLocationKey
  {
    public long? ReportID { get; set; }

    public String EnvID { get; set; }

    public long ID { get; set; }

    public Guid GUID { get; set; }

    public override string ToString()
    {
      return String.Format("[{0}: EnvID={1}, ID={2}, GUID={3}]", this.GetType().Name, EnvID, ID, GUID);
    }
  }
}
