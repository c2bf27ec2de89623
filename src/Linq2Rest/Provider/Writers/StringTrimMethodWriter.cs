/*
 * Turns string.Trim calls into trim(target).
 */
namespace Linq2Rest.Provider.Writers
{
    using System;
    using System.Linq.Expressions;

    internal class StringTrimMethodWriter : IMethodCallWriter
    {
        public bool CanHandle(MethodCallExpression expression)
        {
            return expression.Method.DeclaringType == typeof(string) &&
                   expression.Method.Name == "Trim";
        }

        public string Handle(MethodCallExpression expression, Func<Expression, string> expressionWriter)
        {
            // Only the instance is written, so characters passed to Trim are not carried over and
            // the output matches plain Trim().
            var memberExpression = expression.Object;
            var write = expressionWriter(memberExpression);
            return string.Format("trim({0})", write);
        }
    }
}
