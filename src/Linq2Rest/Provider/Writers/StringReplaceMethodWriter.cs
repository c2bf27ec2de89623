/*
 * Turns string.Replace calls into replace(target, old, new), writing the instance first and then
 * both arguments in call order. E.g. Name.Replace("a", "b") maps to replace(Name, 'a', 'b'), given
 * those renderings.
 */
namespace Linq2Rest.Provider.Writers
{
    using System;
    using System.Linq.Expressions;

    internal class StringReplaceMethodWriter : IMethodCallWriter
    {
        public bool CanHandle(MethodCallExpression expression)
        {
            return expression.Method.DeclaringType == typeof(string) &&
                   expression.Method.Name == "Replace";
        }

        public string Handle(MethodCallExpression expression, Func<Expression, string> expressionWriter)
        {
            // Both arguments are written in order; anything after them is not.
            var argumentExpression1 = expression.Arguments[0];
            var argumentExpression2 = expression.Arguments[1];
            var memberExpression = expression.Object;
            var write1 = expressionWriter(memberExpression);
            var write2 = expressionWriter(argumentExpression1);
            var write3 = expressionWriter(argumentExpression2);
            return string.Format("replace({0}, {1}, {2})", write1, write2, write3);
        }
    }
}
