/*
 * Turns string.StartsWith calls into startswith(target, prefix), with the tested string before the
 * prefix.
 */
namespace Linq2Rest.Provider.Writers
{
    using System;
    using System.Linq.Expressions;

    internal class StringStartsWithMethodWriter : IMethodCallWriter
    {
        public bool CanHandle(MethodCallExpression expression)
        {
            return expression.Method.DeclaringType == typeof(string) &&
                   expression.Method.Name == "StartsWith";
        }

        public string Handle(MethodCallExpression expression, Func<Expression, string> expressionWriter)
        {
            // Only the first argument is used, so overloads that take a comparison or a culture
            // lose it.
            var argumentExpression = expression.Arguments[0];
            var memberExpression = expression.Object;
            var write1 = expressionWriter(memberExpression);
            var write2 = expressionWriter(argumentExpression);
            return string.Format("startswith({0}, {1})", write1, write2);
        }
    }
}
