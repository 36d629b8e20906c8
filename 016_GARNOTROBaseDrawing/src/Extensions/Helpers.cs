using System;
using System.Linq.Expressions;

namespace Garnotro.Base.Drawing.Extensions
{
    public static class Helpers
    {
        /// <summary>
        /// The name of the property the lambda reads: "Name" for () => Name. The sender is the
        /// object whose property it is.
        /// </summary>
        public static string GetPropertyName<T>(Expression<Func<T>> property, object sender)
        {
            return ((MemberExpression)property.Body).Member.Name;
        }
    }
}
