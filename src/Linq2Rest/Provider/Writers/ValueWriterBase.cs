/*
 * Base for typed value writers. Handles needs an exact type match, so derived types and
 * Nullable<T> are not claimed.
 */
namespace Linq2Rest.Provider.Writers
{
    using System;

    internal abstract class ValueWriterBase<T> : IValueWriter
    {
        public bool Handles(Type type)
        {
            return typeof(T) == type;
        }

        public abstract string Write(object value);
    }
}
