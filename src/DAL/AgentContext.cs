/*
 * Entity Framework context for the agent screens: agents to save, rows of the agent list view, and
 * the country table.
 */
using Microsoft.EntityFrameworkCore;
using torriRo.Common;

namespace torriRo.DAL
{
    public class AgentContext : privetecContext
    {
        public AgentContext(DbContextOptions<AgentContext> options) : base(options) { }

        public DbSet<AgentMaster> AgentMasters { get; set; }
        public DbSet<vAgentMaster> ListAgentMasters { get; set; }
        public DbSet<CountryMaster> CountryMasters { get; set; }
    }
}
