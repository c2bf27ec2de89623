namespace Linq2Rest.Provider.Writers
{
    internal class StringValueWriter : ValueWriterBase<string>
    {
        public override string Write(object value)
        {
            // Wraps the value's text in single quotes as is: abc becomes 'abc'.
            return string.Format("'{0}'", value);
        }
    }
}
