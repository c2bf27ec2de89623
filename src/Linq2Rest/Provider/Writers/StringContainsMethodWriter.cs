/*
 * Translates string.Contains calls into substringof(argument, target), putting the searched-for
 * text first. E.g. Name.Contains("ab") becomes substringof('ab', Name), if the writer renders
 * those operands that way.
 */
namespace Linq2Rest.Provider.Writers
{
    using System;
    using System.Linq.Expressions;

    internal class StringContainsMethodWriter : IMethodCallWriter
    {
        public bool CanHandle(MethodCallExpression expression)
        {
            // Matches by name only, so every Contains overload is taken and only its first
            // argument is written.
            return expression.Method.DeclaringType == typeof(string) &&
                   expression.Method.Name == "Contains";
        }

        public string Handle(MethodCallExpression expression, Func<Expression, string> expressionWriter)
        {
            var argumentExpression = expression.Arguments[0];
            var memberExpression = expression.Object;
            var write1 = expressionWriter(argumentExpression);
            var write2 = expressionWriter(memberExpression);
            return string.Format("substringof({0}, {1})", write1, write2);
        }
    }
}
