/*
 * Turns string.IndexOf calls into indexof(target, sought), writing the string first and the sought
 * value second.
 */
namespace Linq2Rest.Provider.Writers
{
    using System;
    using System.Linq.Expressions;

    internal class StringIndexOfMethodWriter : IMethodCallWriter
    {
        public bool CanHandle(MethodCallExpression expression)
        {
            return expression.Method.DeclaringType == typeof(string) &&
                   expression.Method.Name == "IndexOf";
        }

        public string Handle(MethodCallExpression expression, Func<Expression, string> expressionWriter)
        {
            // Any overload matches, but only its first argument is written, so a start index or
            // comparison argument is left out.
            var argumentExpression = expression.Arguments[0];
            var memberExpression = expression.Object;
            var write1 = expressionWriter(memberExpression);
            var write2 = expressionWriter(argumentExpression);
            return string.Format("indexof({0}, {1})", write1, write2);
        }
    }
}
