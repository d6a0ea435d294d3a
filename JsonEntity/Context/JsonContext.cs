/*
 * Entity Framework context exposing one set of Instagram records for querying and saving.
 */
using System.Data.Entity;

namespace JsonEntity.Context
{
   public class JsonContext
        : DbContext
    {
        public DbSet<Instagram> ObjInstagramDatas { get; set; }
    }
}
