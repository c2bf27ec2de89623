/*
 * Translates string.EndsWith calls into endswith(target, suffix), with the tested string first,
 * the opposite order to substringof.
 */
namespace Linq2Rest.Provider.Writers
{
    using System;
    using System.Linq.Expressions;

    internal class StringEndsWithMethodWriter : IMethodCallWriter
    {
        public bool CanHandle(MethodCallExpression expression)
        {
            return expression.Method.DeclaringType == typeof(string) &&
                   expression.Method.Name == "EndsWith";
        }

        public string Handle(MethodCallExpression expression, Func<Expression, string> expressionWriter)
        {
            // Only the first argument is written; any further ones, such as a comparison mode, are
            // dropped.
            var argumentExpression = expression.Arguments[0];
            var memberExpression = expression.Object;
            var write1 = expressionWriter(memberExpression);
            var write2 = expressionWriter(argumentExpression);
            return string.Format("endswith({0}, {1})", write1, write2);
        }
    }
}
