using PrisaZa.BriteFen.Objects.Actions;
using PrisaZa.BriteFen.Objects.Taxes;

namespace PrisaZa.BriteFen.Database.Repository2
{
    public partial class SalesDbContext : DbContext
    {
    }
}
