/*
 * Compares two DateTimes with a tolerance in seconds, inclusive in both directions: 10:00:00 and
 * 10:00:05 match with tolerance 5 but not with 4, whichever argument comes first.
 */
using System;

namespace ZenneDex.Methods
{
    public static class Time
    {
        public static bool CompareDatetime(this DateTime firstDateTime, DateTime secondDateTime, int tolerance)
        {
            if (firstDateTime.CompareTo(secondDateTime) == 0)
            {
                return true;
            }
            else
            {
                if (firstDateTime < secondDateTime)
                {
                    // CompareTo gives 1 when the shifted earlier time passes the later one and 0
                    // when they meet, so both count as within tolerance.
                    var r = firstDateTime.AddSeconds(tolerance).CompareTo(secondDateTime);
                    if (r == 0 || r == 1)
                    {
                        return true;
                    }
                }
                else
                {
                    var r = secondDateTime.AddSeconds(tolerance).CompareTo(firstDateTime);
                    if (r == 0 || r == 1)
                    {
                        return true;
                    }
                }

                return false;
            }
        }
    }
}
