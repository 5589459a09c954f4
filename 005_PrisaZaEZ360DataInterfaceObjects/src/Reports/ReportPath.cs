/*
 * Holds one typed URL of a report, with an optional report ID that ToString leaves out.
 */
using System;

namespace PrisaZa.EZ360DataInterface.Objects.Reports
{
  public class ReportPath
  {
    public long? ReportID { get; set; }

    public string Type { get; set; }

    public String Url { get; set; }

    public override string ToString()
    {
      return String.Format("[{0}: Type={1}, Url={2}]", GetType().Name, Type, Url);
    }
  }
}
