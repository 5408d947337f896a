// Stand-in for Syncfusion's server library (Syncfusion.JavaScript.DataSources): runs a DataManager's
// filters and paging on an IQueryable, handing the filter on to System.Linq.Dynamic.Core.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Reflection;
using System.Text.Json;

namespace Syncfusion.JavaScript.DataSources
{
    public class DataOperations
    {
        /// <summary>
        /// Filters by Where (top level filters all apply), then skips and takes when those are above zero.
        /// </summary>
        public IQueryable Execute(IQueryable dataSource, DataManager dataManager)
        {
            // Only Where, Skip and Take are run here; Syncfusion's Execute also applies the
            // request's sorting, search and selection, which this stub's DataManager does not
            // carry.
            if (dataManager.Where != null && dataManager.Where.Count > 0)
            {
                var args = new List<object>();
                var predicate = String.Join(" and ", dataManager.Where.Select(w => Predicate(dataSource.ElementType, w, args)));
                dataSource = dataSource.Where(predicate, args.ToArray());
            }
            if (dataManager.Skip > 0)
                dataSource = dataSource.Skip(dataManager.Skip);
            if (dataManager.Take > 0)
                dataSource = dataSource.Take(dataManager.Take);
            return dataSource;
        }

        private static string Predicate(Type elementType, WhereFilter filter, List<object> args)
        {
            if (filter.IsComplex)
            {
                var join = String.Equals(filter.Condition, "or", StringComparison.OrdinalIgnoreCase) ? " or " : " and ";
                return "(" + String.Join(join, filter.predicates.Select(p => Predicate(elementType, p, args))) + ")";
            }

            var property = elementType.GetProperty(filter.Field, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase)
                ?? throw new ArgumentException("Unknown field " + filter.Field);
            var type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
            var value = filter.value is JsonElement json
                ? (json.ValueKind == JsonValueKind.Null ? null : json.ValueKind == JsonValueKind.String ? json.GetString() : json.GetRawText())
                : filter.value;
            if (value != null)
                value = Convert.ChangeType(value, type, CultureInfo.InvariantCulture);

            var field = property.Name;
            if (type == typeof(string) && filter.IgnoreCase && value != null)
            {
                field += ".ToLower()";
                value = ((string)value).ToLower();
            }
            var arg = "@" + args.Count;
            args.Add(value);

            switch ((filter.Operator ?? "").ToLower())
            {
                case "contains": return $"({property.Name} != null and {field}.Contains({arg}))";
                case "startswith": return $"({property.Name} != null and {field}.StartsWith({arg}))";
                case "endswith": return $"({property.Name} != null and {field}.EndsWith({arg}))";
                case "equal": return $"{field} == {arg}";
                case "notequal": return $"{field} != {arg}";
                case "greaterthan": return $"{field} > {arg}";
                case "greaterthanorequal": return $"{field} >= {arg}";
                case "lessthan": return $"{field} < {arg}";
                case "lessthanorequal": return $"{field} <= {arg}";
                default: throw new NotSupportedException("Unknown operator " + filter.Operator);
            }
        }
    }
}
