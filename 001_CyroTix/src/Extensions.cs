/*
 * Converts a non-generic sequence into a typed array chosen at runtime. For example, with
 * typeof(int) it yields int[].
 */
using System;
using System.Linq.Expressions;
using System.Collections;
using System.Linq;

namespace CyroTix
{
    public static class Extensions
    {
        public static Array ToArray(this IEnumerable source, Type type)
        {
            var parameter = Expression.Parameter(typeof(IEnumerable), "source");
            var call = Expression.Call(typeof(Enumerable), "Cast", new[] { type }, parameter);
            var lambda = Expression.Lambda<Func<IEnumerable, Array>>(Expression.Call(typeof(Enumerable), "ToArray", new[] { type }, call), parameter);
            // A new expression tree is built and compiled on every call. An element that cannot be
            // cast to the type throws when the delegate runs.
            return lambda.Compile().Invoke(source);
        }
    }
}
