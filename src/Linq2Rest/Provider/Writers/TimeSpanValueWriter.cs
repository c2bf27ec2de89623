/*
 * Writes a TimeSpan as time'…' around its XML duration, e.g. 90 minutes gives time'PT1H30M'.
 */
namespace Linq2Rest.Provider.Writers
{
    using System;
    using System.Xml;

    internal class TimeSpanValueWriter : ValueWriterBase<TimeSpan>
    {
        public override string Write(object value)
        {
            return string.Format("time'{0}'", XmlConvert.ToString((TimeSpan) value));
        }
    }
}
