/*
 * Base EF Core context that adds audit columns to every entity assignable to privetecAudit and
 * fills them on save. OnModelCreating maps four shadow properties with defaults. SaveChanges
 * stamps them through SetAuditfldValues unless query tracking is off, and turns database failures
 * into the privetec exceptions. A LastUpdate conflict becomes a record-deleted or record-changed
 * exception after the entry is refreshed from the database. Any other failure becomes
 * privetecConcurrencyException, carrying the inner exception's message when there is one.
 */
using System.Reflection;
using System;
using System.Linq;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.EntityFrameworkCore;
using torriRo.DAL;

namespace torriRo.Common
{
    public class privetecContext : DbContext
    {
        public privetecContext(DbContextOptions<AgentContext> options) : base(options) { }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            try
            {
                // Taken once while the model is built, so the CreatedDate default is that fixed
                // time rather than the time of each insert.
                var timeNow = DateTime.UtcNow;
                // Set all audit tracking field default property values
                // Lest not tightly bind properties to the specific entity class through RelationalPropertyBuilderExtensions.HasDefaultValue()
                foreach (var enttype in modelBuilder.Model.GetEntityTypes().Where(e => typeof(privetecAudit).IsAssignableFrom(e.ClrType)))
                {
                    modelBuilder.Entity(enttype.ClrType)
                                .Property<string>("LastUpdateBy")
                                .HasColumnName("LAST_UPDATE_BY")
                                .HasMaxLength(20)
                                .HasDefaultValue("NOT SET");
                    modelBuilder.Entity(enttype.ClrType)
                                .Property<string>("CreatedBy")
                                .HasColumnName("CREATED_BY")
                                .HasMaxLength(20)
                                .HasDefaultValue("NOT SET");
                    modelBuilder.Entity(enttype.ClrType)
                                .Property<DateTime?>("CreatedDate")
                                .HasColumnName("CREATED_DATE")
                                .HasDefaultValue(timeNow);
                    modelBuilder.Entity(enttype.ClrType)
                                .Property<string>("LastModifiedNature")
                                .HasColumnName("LAST_MODIFIED_NATURE")
                                .HasMaxLength(50)
                                .HasDefaultValue("privetecNG App");
                }
            }
            catch (Exception)
            {
                throw;
            }
            base.OnModelCreating(modelBuilder);
        }

        public override int SaveChanges()
        {
            int recSaveStatus = 0;
            try
            {
                // AgentBO.Delete turns tracking off before saving, which skips the audit stamping
                // here.
                if (ChangeTracker.QueryTrackingBehavior != QueryTrackingBehavior.NoTracking)
                    SetAuditfldValues();

                base.SaveChanges();
                // Returns 1 on success rather than the number of rows written.
                recSaveStatus = 1;
            }
            catch (DbUpdateConcurrencyException cex)
            {
                // Refresh entity to get actual DB values
                cex.Entries.Single().Reload();
                // GetDatabaseValues gives null when the row no longer exists, which tells a delete
                // by another user apart from an edit. Single() expects exactly one entry in the
                // conflict.
                var persistValue = cex.Entries.Single().GetDatabaseValues(); // entity dead meanwhile

                #region EF Updation Concurency Handling
                // For EF updation concurrency behaviour: https://github.com/aspnet/EntityFramework/issues/7340
                // concurrency token exception - To set in db context https://msdn.microsoft.com/en-us/data/jj593739.aspx

                if (persistValue == null)
                    throw new privetecRecordDeletedException(privetecConfig.ExMsgRecDeleted, cex);
                else
                {
                    // The entry is left holding the database values as both current and original,
                    // so a retry uses the stored LastUpdate as its token.
                    cex.Entries.Single().CurrentValues.SetValues(persistValue);
                    cex.Entries.Single().OriginalValues.SetValues(persistValue);

                    // Exceptions thrown inside this catch are not caught by the general catch
                    // below, so they reach the caller unwrapped.
                    throw new privetecRecordChangedException(privetecConfig.ExMsgRecChanged, cex);
                }
                #endregion
            }
            catch (Exception ex)
            {
                // Rethrow
                throw new privetecConcurrencyException(privetecConfig.ExMsgRecSaveFailed + "  " + (ex.InnerException?.Message ?? ex.Message), ex);
            }
            return recSaveStatus;
        }

        /// <summary>
        /// Added entries get CreatedBy and CreatedDate but keep LastUpdate as given, while Modified
        /// entries get LastUpdateBy and a new LastUpdate; deleted entries are skipped.
        /// </summary>
        private void SetAuditfldValues()
        {
            // Get logged userid here
            var loginUserid = "TESTUSER";
            // One timestamp per save keeps all entries in a batch consistent. It is cut to whole
            // milliseconds, which the database and the browser keep exactly, so it comes back as the same token.
            var timeNow = DateTime.UtcNow;
            // Drops the sub-millisecond part: since a millisecond is 10,000 ticks, a tick count
            // ending in 12345678 loses its last 5678 ticks.
            timeNow = timeNow.AddTicks(-(timeNow.Ticks % TimeSpan.TicksPerMillisecond));

            // Track Concurrecy and add created date updated date details before saving
            foreach (var entry in ChangeTracker.Entries<privetecAudit>())
            {
                if (entry.State == EntityState.Deleted)
                    continue;

                if (entry.State == EntityState.Added)
                {
                    entry.Property("CreatedBy").CurrentValue = loginUserid;
                    entry.Property("CreatedDate").CurrentValue = timeNow;
                }
                else if (entry.State == EntityState.Modified)
                {
                    entry.Property("LastUpdateBy").CurrentValue = loginUserid;
                    entry.Property("LastUpdate").CurrentValue = timeNow;
                }

                // Set on every tracked entry that is not deleted, Unchanged ones included.
                entry.Property("LastModifiedNature").CurrentValue = "privetecNG App";
            }
        }

    }

    /// <summary>
    /// Raised by SaveChanges for any save failure other than a concurrency conflict, wrapping the
    /// original exception.
    /// </summary>
    public class privetecConcurrencyException : Exception
    {

        public privetecConcurrencyException()
        {
        }

        public privetecConcurrencyException(string message)
            : base(message)
        {
        }

        public privetecConcurrencyException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }

/// <summary>
/// Raised when the row to save or delete no longer exists, by SaveChanges and by AgentBO.Delete.
/// </summary>
public class privetecRecordDeletedException : Exception
    {

        public privetecRecordDeletedException()
        {
        }

        public privetecRecordDeletedException(string message)
            : base(message)
        {
        }

        public privetecRecordDeletedException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }

   
    /// <summary>
    /// Raised when the stored LastUpdate differs from the one the caller holds.
    /// </summary>
    public class privetecRecordChangedException : Exception
    {

        public privetecRecordChangedException()
        {
        }

        public privetecRecordChangedException(string message)
            : base(message)
        {
        }

        public privetecRecordChangedException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }

    public class privetecSaveFailedException : Exception
    {

        public privetecSaveFailedException()
        {
        }

        public privetecSaveFailedException(string message)
            : base(message)
        {
        }

        public privetecSaveFailedException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
