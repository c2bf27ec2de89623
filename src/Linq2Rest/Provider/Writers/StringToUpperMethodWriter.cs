/*
 * Maps both ToUpper and ToUpperInvariant to toupper(target).
 */
namespace Linq2Rest.Provider.Writers
{
    using System;
    using System.Linq.Expressions;

    internal class StringToUpperMethodWriter : IMethodCallWriter
    {
        public bool CanHandle(MethodCallExpression expression)
        {
            return expression.Method.DeclaringType == typeof(string) &&
                   (expression.Method.Name == "ToUpper" ||
                   expression.Method.Name == "ToUpperInvariant");
        }

        public string Handle(MethodCallExpression expression, Func<Expression, string> expressionWriter)
        {
            // Only the instance is written, so a culture argument passed to ToUpper is dropped and
            // both forms read the same in the query.
            var memberExpression = expression.Object;
            var write = expressionWriter(memberExpression);
            return string.Format("toupper({0})", write);
        }
    }
}
