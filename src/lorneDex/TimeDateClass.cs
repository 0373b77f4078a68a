/*
 * Converts a DateTime to whole seconds counted from DateTime's tick origin, dropping any fraction
 * of a second first.
 */
using System;

namespace lorneDex
{
    public class TimeDateClass
    {
        public static long DateTimeToSeconds(DateTime date)
        {
            return TruncateMilliseconds(date).Ticks / TimeSpan.TicksPerSecond;
        }
        static DateTime TruncateMilliseconds(DateTime date)
        {
            return new DateTime(date.Ticks - date.Ticks % TimeSpan.TicksPerSecond, date.Kind);
        }

    }
}
