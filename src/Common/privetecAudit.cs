/*
 * Base type whose LastUpdate is the concurrency token checked on every update and delete of the
 * entities that derive from it.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace torriRo.Common
{
    public class privetecAudit
    {
        [ConcurrencyCheck]
        [Display(Name = "Last updated date time")]
        [Column("LAST_UPDATE", TypeName = "timestamp with time zone")]
        public DateTime? LastUpdate { get; set; }
    }
}
