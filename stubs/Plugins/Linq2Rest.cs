// Stand-in for Linq2Rest (OData LINQ-to-REST provider): the writer contracts the vendored writers in src implement.
namespace Linq2Rest.Provider.Writers
{
    using System;
    using System.Linq.Expressions;

    public interface IValueWriter
    {
        bool Handles(Type type);

        string Write(object value);
    }

    public interface IMethodCallWriter
    {
        bool CanHandle(MethodCallExpression expression);

        string Handle(MethodCallExpression expression, Func<Expression, string> expressionWriter);
    }

    /// <summary>
    /// Writes an integer of exactly type T as its plain decimal text.
    /// </summary>
    public abstract class IntegerValueWriter<T> : IValueWriter
    {
        public bool Handles(Type type)
        {
            return typeof(T) == type;
        }

        public string Write(object value)
        {
            return Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
