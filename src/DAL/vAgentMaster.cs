using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace torriRo.DAL
{
    /// <summary>
    /// A row of the agent list view; it carries every field an AgentMaster save from the list posts back.
    /// </summary>
    [Table("V_AGENT_MASTER")]
    public class vAgentMaster
    {
        [Key]
        public int AutoId { get; set; }
        public String AGENT_NAME { get; set; }
        public String AGENT_CODE { get; set; }
        public String COUNTRY { get; set; }
        public decimal COMM_RATE { get; set; }
        public String ADDRESS1 { get; set; }
        public String ADDRESS2 { get; set; }
        public String STATE { get; set; }

        [Column("LAST_UPDATE", TypeName = "timestamp with time zone")]
        public DateTime? LastUpdate { get; set; }
    }
}
