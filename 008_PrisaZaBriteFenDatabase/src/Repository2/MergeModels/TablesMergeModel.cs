/*
 * Row shape mapping a table ID and name to its controller.
 */
namespace PrisaZa.BriteFen.Database.Repository2.MergeModels
{
    public class TablesMergeModel
    {
        public long TableID { get; set; }
        public long ControllerID { get; set; }
        public string Name { get; set; }
    }
}
