/*
 * Pairs a report key ID with its report type; ToString prints both after the class name.
 */
using System;

namespace PrisaZa.EZ360DataInterface.Objects.Reports
{
  public class ReportKey
  {
    public long ID { get; set; }

    public ReportType Type { get; set; }

    public override string ToString()
    {
      return String.Format("[{0}: ID={1}, Type={2}]", GetType().Name, ID, Type);
    }
  }
}
