using System;
using System.Linq.Expressions;

namespace LMS.Helpers
{
    public static class PropertySupport
    {
        /// <summary>
        /// Gives the name of the property in an expression such as () => Title.
        /// </summary>
        public static string ExtractPropertyName<T>(Expression<Func<T>> propertyExpression)
        {
            var memberExpression = propertyExpression.Body as MemberExpression;
            if (memberExpression == null)
            {
                throw new ArgumentException("The expression is not a member access expression.", nameof(propertyExpression));
            }
            return memberExpression.Member.Name;
        }
    }
}
