/*
 * Agent record mapped to the AGENT_MASTER table and derived from privetecAudit. Its data
 * annotations set both the column sizes and the form validation: with the Display name, an empty
 * AGENT_NAME gives "The Agent Name field is required.", the message the tests look for.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using torriRo.Common;

namespace torriRo.DAL
{
    [Table("AGENT_MASTER")]
    public class AgentMaster : privetecAudit
    {
        /// <summary>
        /// The database assigns AutoId on insert, so a new agent is posted without it.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int AutoId { get; set; }

        [Required]
        [StringLength(100)]
        [Display(Name = "Agent Name")]
        public String AGENT_NAME { get; set; }

        [Required]
        [StringLength(20)]
        [Display(Name = "Agent Code")]
        public String AGENT_CODE { get; set; }

        [StringLength(10)]
        [Display(Name = "Country")]
        public String COUNTRY { get; set; }

        [Display(Name = "Commission Rate")]
        public decimal COMM_RATE { get; set; }

        [StringLength(100)]
        [Display(Name = "Address 1")]
        public String ADDRESS1 { get; set; }

        [StringLength(100)]
        [Display(Name = "Address 2")]
        public String ADDRESS2 { get; set; }

        [StringLength(50)]
        [Display(Name = "State")]
        public String STATE { get; set; }
    }
}
