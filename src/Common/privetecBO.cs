/*
 * Generic base for business objects, holding one context, an entity set and a list-view set.
 * InitializeBO must run first, because every helper called without a source query falls back to
 * the list-view set it stores. The read helpers run Syncfusion DataManager requests, or plain skip
 * and take, over any IQueryable. updateData wraps one insert or update in a transaction.
 * Dispose(bool) is the hook that derived classes override to release their own context.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using Microsoft.EntityFrameworkCore;
using Syncfusion.JavaScript.DataSources;
using Syncfusion.Linq;

namespace torriRo.Common
{
    public class privetecBO<TEntity, TViewListEntity>
            where TEntity : class
            where TViewListEntity : class
    {

        protected DbSet<TEntity> _baseEntitySet;
        protected DbSet<TViewListEntity> _viewListEntitySet;
        protected privetecContext _privetecContext;

        public void InitializeBO(privetecContext defaultContext, DbSet<TEntity> baseEntitySet, DbSet<TViewListEntity> listViewSet)
        {
            this._privetecContext = defaultContext;
            this._baseEntitySet = baseEntitySet;
            this._viewListEntitySet = listViewSet;
            TotalRecCount = listViewSet.Count();
        }

        /// <summary>
        /// Counted once by InitializeBO from the list-view set; it is not refreshed when rows are
        /// added or removed later.
        /// </summary>
        public int TotalRecCount = 0;
        #region "Common List & Autocomplete data select functions"

        /// <summary>
        /// A toTake of zero or less returns every row after toSkip; for example, toTake 10 and
        /// toSkip 20 give the 21st to 30th rows.
        /// </summary>
        public IEnumerable GetAll(int toTake = 0, int toSkip = 0, IQueryable srcEntitySet = null)
        {
            if (srcEntitySet == null)
                srcEntitySet = _viewListEntitySet;

            IEnumerable<object> entities = null;
            if (toTake > 0)
                entities = srcEntitySet.Skip(toSkip).Take(toTake).ToList();
            else
                entities = srcEntitySet.Skip(toSkip).ToList();

            return entities;
        }

        public privetecListViewResult getListViewRecord(Syncfusion.JavaScript.DataManager dataReq, IQueryable srcEntitySet = null) 
        {
            if (srcEntitySet == null)
                srcEntitySet = _viewListEntitySet;

            IEnumerable entities = null;

            var op = new DataOperations();
            var reqTake = dataReq.Take;
            var reqSkip = dataReq.Skip;
            // Paging is cleared for a first pass, so the count covers every row matching the
            // filter and sort, and then restored for the page itself. With Skip 20, Take 10 and 57
            // matches, the result holds 10 rows and count is 57.
            dataReq.Skip = dataReq.Take = 0;
            var totalReccnt = op.Execute(srcEntitySet, dataReq).ToList().Count(); //Getting total count
            dataReq.Skip = reqSkip; dataReq.Take = reqTake;
            entities = op.Execute(srcEntitySet, dataReq).ToList();  // Getting page records
            privetecListViewResult listViewResult = new privetecListViewResult(entities, totalReccnt);
            return listViewResult;
        }

        public bool updateData(object newRec, String mode)
        {
            Boolean saveSuccess = false; 
            using (var dbContextTransaction = _privetecContext.Database.BeginTransaction())
            {
                if (newRec != null)
                {
                    try
                    {
                        // Only the exact string "insert" adds the record; any other mode updates
                        // it. A null record leaves the transaction uncommitted and returns false.
                        if (mode == "insert")
                        {
                            _privetecContext.Add(newRec);
                        }
                        else
                        {
                            _privetecContext.Update(newRec);
                        }
                        _privetecContext.SaveChanges();
                        dbContextTransaction.Commit();
                        saveSuccess = true;
                    }
                    catch (Exception ex)
                    {
                        dbContextTransaction.Rollback();
                        throw ex;
                    }
                }
            }
            return saveSuccess;
        }

        public IEnumerable getAutoCompleteList(Syncfusion.JavaScript.DataManager dataReq, IQueryable srcEntitySet = null)
         {
            if (srcEntitySet == null)
                srcEntitySet = _viewListEntitySet;

            IEnumerable entities = null;

            var op = new DataOperations();
            // The whole request is applied, paging included, and no total is computed.
            entities = op.Execute(srcEntitySet, dataReq).ToList();
            return entities;
        }

        #endregion


        // Public implementation of Dispose pattern callable by consumers.
        private bool disposedValue = false;

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                }

                disposedValue = true;
            }
        }
        
        // This code added to correctly implement the disposable pattern.
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
        }
    }
}
