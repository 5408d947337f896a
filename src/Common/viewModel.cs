/*
 * Small result types returned by the business objects: a page of records with its total count, and
 * a success flag with a message.
 */
using System;
using System.Collections;

namespace torriRo.Common
{
    #region Common 
    public class privetecListViewResult
    {
        #pragma warning disable IDE1006 // Naming Styles
        public IEnumerable result { set; get; }
         
        public int count { get; set; }

        public privetecListViewResult(IEnumerable records, Int32 dataCount)
        {
            this.result = records;
            this.count = dataCount;
        }
        #pragma warning restore IDE1006 // Naming Styles
    }

    public class privetecViewBag
    {
        /// <summary>
        /// These defaults never survive, because the only constructor overwrites both fields.
        /// </summary>
        public Boolean Success = false;
        public String msg = "Operation failed.";

        public privetecViewBag(Boolean actionSccess, String msgToSet)
        {
            this.Success = actionSccess;
            this.msg = msgToSet;
        }
    }
    #endregion
}
