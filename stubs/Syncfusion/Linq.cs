// Stand-in for Syncfusion's server library (Syncfusion.Linq): paging and listing on a non-generic
// IQueryable, handed on to System.Linq.Dynamic.Core.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DynamicLinq = System.Linq.Dynamic.Core.DynamicQueryableExtensions;

namespace Syncfusion.Linq
{
    public static class QueryableExtensions
    {
        public static IQueryable Skip(this IQueryable source, int count) => DynamicLinq.Skip(source, count);

        public static IQueryable Take(this IQueryable source, int count) => DynamicLinq.Take(source, count);

        public static List<object> ToList(this IEnumerable source) => Enumerable.ToList(source.Cast<object>());
    }
}
