namespace Linq2Rest.Provider.Writers
{
    internal class StringValueWriter : ValueWriterBase<string>
    {
        public override string Write(object value)
        {
            // Wraps the value's text in single quotes, doubling any embedded quote: abc becomes 'abc'.
            return string.Format("'{0}'", string.Format("{0}", value).Replace("'", "''"));
        }
    }
}
