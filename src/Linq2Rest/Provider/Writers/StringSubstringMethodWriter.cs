/*
 * Turns string.Substring calls into substring(target, start) or substring(target, start, length).
 * The form is picked by argument count, so both overloads keep their meaning.
 */
namespace Linq2Rest.Provider.Writers
{
    using System;
    using System.Linq.Expressions;

    internal class StringSubstringMethodWriter : IMethodCallWriter
    {
        public bool CanHandle(MethodCallExpression expression)
        {
            return expression.Method.DeclaringType == typeof(string) &&
                   expression.Method.Name == "Substring";
        }

        public string Handle(MethodCallExpression expression, Func<Expression, string> expressionWriter)
        {
            var memberExpression = expression.Object;
            // One argument means start only, e.g. Name.Substring(2) becomes substring(Name, 2).
            // Otherwise start and length follow, e.g. Name.Substring(2, 3) becomes substring(Name,
            // 2, 3), given those operand renderings.
            if (expression.Arguments.Count == 1)
            {
                var argumentExpression = expression.Arguments[0];
                var write1 = expressionWriter(memberExpression);
                var write2 = expressionWriter(argumentExpression);
                return string.Format("substring({0}, {1})", write1, write2);
            }
            else
            {
                var argumentExpression1 = expression.Arguments[0];
                var argumentExpression2 = expression.Arguments[1];
                var write1 = expressionWriter(memberExpression);
                var write2 = expressionWriter(argumentExpression1);
                var write3 = expressionWriter(argumentExpression2);
                return string.Format("substring({0}, {1}, {2})", write1, write2, write3);
            }
        }
    }
}
