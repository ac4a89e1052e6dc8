// Replacement for the Java runtime (java.lang, java.util) that MPXJ runs on, which is not served
// here. It holds only the members that MPXJLib and the MPXJ replacement call.
using System;
using System.Collections.Generic;

namespace java.lang
{
    public class Integer
    {
        readonly int m_value;

        public Integer(int value)
        {
            m_value = value;
        }

        public int intValue()
        {
            return m_value;
        }

        public override bool Equals(object obj)
        {
            return obj is Integer other && other.m_value == m_value;
        }

        public override int GetHashCode()
        {
            return m_value;
        }
    }
}

namespace java.util
{
    /// <summary>
    /// A point in time as milliseconds from 1970-01-01, read as the wall-clock time it names.
    /// </summary>
    public class Date
    {
        readonly long m_time;

        public Date(long time)
        {
            m_time = time;
        }

        public long getTime()
        {
            return m_time;
        }
    }

    public class UUID
    {
        readonly Guid m_value;

        UUID(Guid value)
        {
            m_value = value;
        }

        public static UUID fromString(string name)
        {
            return new UUID(Guid.Parse(name));
        }

        public string toString()
        {
            return m_value.ToString("D");
        }
    }

    /// <summary>
    /// The ordered list that MPXJ hands out for child tasks and predecessors.
    /// </summary>
    public class List : List<object>
    {
        public bool isEmpty()
        {
            return Count == 0;
        }
    }
}
