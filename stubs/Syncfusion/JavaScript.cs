// Stand-in for Syncfusion's server library (Syncfusion.JavaScript): the request shapes that the EJ2
// UrlAdaptor posts as JSON, with only the members this app uses.
using System;
using System.Collections.Generic;

namespace Syncfusion.JavaScript
{
    /// <summary>
    /// A DataManager query: paging and filtering.
    /// </summary>
    public class DataManager
    {
        public int Skip { get; set; }
        public int Take { get; set; }
        public List<WhereFilter> Where { get; set; }
    }

    /// <summary>
    /// One filter, or with IsComplex a group of predicates joined by Condition ("and"/"or").
    /// </summary>
    public class WhereFilter
    {
        public String Field { get; set; }
        public String Operator { get; set; }
        public object value { get; set; }
        public bool IsComplex { get; set; }
        public String Condition { get; set; }
        public bool IgnoreCase { get; set; }
        public List<WhereFilter> predicates { get; set; }
    }

    /// <summary>
    /// A save posted by the grid: Action is "insert" or "update", Value the record.
    /// </summary>
    public class CRUDModel<T> where T : class
    {
        public String Action { get; set; }
        public T Value { get; set; }
    }
}
