/*
 * Maps both ToLower and ToLowerInvariant to tolower(target).
 */
namespace Linq2Rest.Provider.Writers
{
    using System;
    using System.Linq.Expressions;

    internal class StringToLowerMethodWriter : IMethodCallWriter
    {
        public bool CanHandle(MethodCallExpression expression)
        {
            return expression.Method.DeclaringType == typeof(string) &&
                   (expression.Method.Name == "ToLower" ||
                   expression.Method.Name == "ToLowerInvariant");
        }

        public string Handle(MethodCallExpression expression, Func<Expression, string> expressionWriter)
        {
            // Only the instance is written, so a culture argument passed to ToLower is dropped and
            // both forms read the same in the query.
            var memberExpression = expression.Object;
            var write = expressionWriter(memberExpression);
            return string.Format("tolower({0})", write);
        }
    }
}
