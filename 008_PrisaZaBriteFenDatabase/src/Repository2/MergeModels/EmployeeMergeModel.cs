/*
 * Row shape mapping an employee ID to its location and number text.
 */
namespace PrisaZa.BriteFen.Database.Repository2.MergeModels
{
    public class EmployeeMergeModel
    {
        public long EmployeeID { get; set; }
        public long LocationID { get; set; }
        public string Number { get; set; }
    }
}
