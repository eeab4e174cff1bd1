using System;
using System.Linq.Expressions;

namespace Workpapers.Next.Core.Utilities
{
    public static class Guard
    {
        /// <summary>
        /// Throws ArgumentOutOfRangeException, named after the member the expression reads, when
        /// the value is zero or less.
        /// </summary>
        public static void AgainstZeroOrNegative(Expression<Func<int>> expression)
        {
            var value = expression.Compile()();
            if (value <= 0)
            {
                throw new ArgumentOutOfRangeException(GetName(expression), value, "Value must be greater than zero.");
            }
        }

        private static string GetName<T>(Expression<Func<T>> expression)
        {
            return (expression.Body as MemberExpression)?.Member.Name ?? expression.Body.ToString();
        }
    }
}
