/*
 * Country lookup row in COUNTRY_MASTER, keyed by a code of at most ten characters, the size of
 * AgentMaster.COUNTRY.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace torriRo.DAL
{
    [Table("COUNTRY_MASTER")]
    public class CountryMaster
    {
        [Key]
        [StringLength(10)]
        public String CODE { get; set; }

        [StringLength(100)]
        public String CODE_DESC { get; set; }
    }
}
