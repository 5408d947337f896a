/*
 * Business operations for agent master records, built on the generic privetecBO base. The
 * constructor opens an AgentContext on PostgreSQL and hands it and its two agent sets to
 * InitializeBO. It also keeps its own typed reference for agent and country queries. Reads load
 * one agent by key, or run grid and autocomplete requests through the base helpers. Saves and
 * deletes each run SaveChanges inside an explicit transaction, and conflicts surface as the
 * privetec exceptions raised by the context or by Delete's own LastUpdate check.
 */
using System;
using System.Linq;
using System.Data;
using Microsoft.EntityFrameworkCore;
using torriRo.DAL;
using torriRo.Common;
using Syncfusion.JavaScript.DataSources;
using Npgsql.EntityFrameworkCore;
using Syncfusion.Linq;
using System.Collections;



namespace torriRo.BO
{
    public class AgentBO: privetecBO<AgentMaster, vAgentMaster>, IDisposable
    {
        /// <summary>
        /// The same context the base class holds, kept here with its concrete type so the agent and
        /// country sets can be reached; Dispose releases it.
        /// </summary>
        private readonly AgentContext _Agency;

        public AgentBO()
        {
            var dbContextOptions = new DbContextOptionsBuilder<AgentContext>();
            dbContextOptions.UseNpgsql(privetecConfig.AgencyConnection);
            AgentContext db = new AgentContext(dbContextOptions.Options);
            // InitializeBO also runs a count query over ListAgentMasters, so constructing this
            // object touches the database once.
            InitializeBO(db, db.AgentMasters, db.ListAgentMasters);
            this._Agency = db;
        }
        #region "Get Records"
        public AgentMaster GetAgent(int agentMasterId)
        {
            AgentMaster ag = null;
            // -1 asks for a blank AgentMaster for a new entry; any other id is looked up by key,
            // giving null when no row has it.
            if (agentMasterId == -1)
            {
                ag = new AgentMaster();
            }
                
            else
                ag = _Agency.AgentMasters.Find(agentMasterId);
        return ag;
    }

        public privetecListViewResult GetAgentViewList(Syncfusion.JavaScript.DataManager dataReq)
        {
            return getListViewRecord(dataReq, _Agency.ListAgentMasters);
        }

        #endregion

        #region "Common List & Autocomplete data select functions"

        public privetecListViewResult GetCountryList(Syncfusion.JavaScript.DataManager dataReq)
        {
            return getListViewRecord(dataReq, _Agency.CountryMasters);
        }

        public IEnumerable SelectCountry(Syncfusion.JavaScript.DataManager dataReq)
        {
            return getAutoCompleteList(dataReq, _Agency.CountryMasters);
        }

        #endregion


        /// <summary>
        /// isNewFlag 1 inserts the record; any other value updates it with every property marked
        /// modified and its LastUpdate used as the concurrency token, so a stale LastUpdate fails
        /// inside SaveChanges. A null record commits nothing and returns false; a failure rolls
        /// back and rethrows the exception unchanged.
        /// </summary>
        public bool saveAgentRec(AgentMaster dataRecord, int isNewFlag = 0)
        { 
            Boolean saveSuccess = false;
            using (var dbContextTransaction = _Agency.Database.BeginTransaction())
            {
                if (dataRecord != null)
                {
                    try
                    {
                        if (isNewFlag == 1)
                        {
                            _Agency.Entry(dataRecord).State = EntityState.Added;
                            _Agency.Add(dataRecord);
                        }
                        else
                        {
                            _Agency.Update(dataRecord);
                        }
                        _Agency.SaveChanges();
                        dbContextTransaction.Commit();
                        saveSuccess = true; 
                    }
                    catch
                    {
                        dbContextTransaction.Rollback();
                        throw;
                    }
                }
            }
            return saveSuccess;
        }

        #region "Database Delete Operations"
        /// <summary>
        /// Deletes only when the caller's LastUpdate still matches the stored row, so an edit made
        /// since the record was read is not lost. Two LastUpdate values that were never set are
        /// both null and count as a match.
        /// </summary>
        public Boolean Delete(AgentMaster agentRec)
        {
            Boolean delSuccess = false;

            // Query without tracking to determine whether master record exists
            _Agency.ChangeTracker.QueryTrackingBehavior = QueryTrackingBehavior.NoTracking;
            AgentMaster recToDel;
            try
            {
                recToDel = _Agency.AgentMasters.SingleOrDefault(d => d.AutoId == agentRec.AutoId);
            }
            finally
            {
                // Tracking is restored at once, even when the query fails, so later queries behave normally.
                _Agency.ChangeTracker.QueryTrackingBehavior = QueryTrackingBehavior.TrackAll;
            }

            if (recToDel == null)
            {
                throw new privetecRecordDeletedException(privetecConfig.ExMsgRecDeleted);
            }
            else if (recToDel.LastUpdate != agentRec.LastUpdate)
            {
                // Refresh entity to get actual DB values
                _Agency.Entry(agentRec).Reload();
                throw new privetecRecordChangedException(privetecConfig.ExMsgRecChanged + " " + privetecConfig.MsgEditOnceAgain);
            }
            else // Update Database
            {
                using (var dbContextTransaction = _Agency.Database.BeginTransaction())
                {
                    try
                    {
                        _Agency.ChangeTracker.QueryTrackingBehavior = QueryTrackingBehavior.NoTracking;
                        // recToDel was read without tracking, so Remove attaches it as Deleted;
                        // its LastUpdate is the value just read, so a change made in between still
                        // fails the delete through the concurrency check. With tracking off,
                        // SaveChanges also skips the audit stamping.
                        _Agency.AgentMasters.Remove(recToDel);
                        _Agency.SaveChanges();

                        dbContextTransaction.Commit();
                        delSuccess = true; 
                    }
                    catch (Exception ex)
                    {
                        dbContextTransaction.Rollback();
                        throw ex;
                    }
                    finally
                    {
                        _Agency.ChangeTracker.QueryTrackingBehavior = QueryTrackingBehavior.TrackAll;
                    }
                }
            }
            return delSuccess;
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _Agency.Dispose();
            }
            base.Dispose(disposing);
        }

    }
}
