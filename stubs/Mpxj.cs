// Replacement for MPXJ (the project-file library, with its IKVM build), which is not served here.
// Written from the callers in MPXJLib/src/YZProjectUtil.cs, in the member forms they call. It
// reads and writes MS Project XML (MSPDI) for real: tasks with UID, ID, GUID, name, type, start,
// finish, duration, summary, notes and outline level, and predecessor links with type and lag.
// Only .xml files can be read; any other extension fails as an unknown file type.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using java.lang;
using java.util;
using net.sf.mpxj.MpxjUtilities;
using net.sf.mpxj.reader;
using net.sf.mpxj.writer;

namespace net.sf.mpxj.MpxjUtilities
{
    public static class JavaExtensions
    {
        static readonly DateTime Epoch = new DateTime(1970, 1, 1);

        public static IEnumerable<T> ToIEnumerable<T>(this java.util.List list)
        {
            return list.Cast<T>();
        }

        public static DateTime ToDateTime(this Date date)
        {
            return Epoch.AddMilliseconds(date.getTime());
        }

        public static Date ToJavaDate(this DateTime date)
        {
            return new Date((date.Ticks - Epoch.Ticks) / TimeSpan.TicksPerMillisecond);
        }
    }
}

namespace net.sf.mpxj
{
    /// <summary>
    /// A value of one of MPXJ's enumerations: a number and the name that toString gives.
    /// </summary>
    public abstract class NamedValue
    {
        readonly string[] m_names;
        readonly int m_value;

        protected NamedValue(string[] names, int value)
        {
            if (value < 0 || value >= names.Length)
                throw new ArgumentOutOfRangeException(nameof(value));
            m_names = names;
            m_value = value;
        }

        public int getValue()
        {
            return m_value;
        }

        public string toString()
        {
            return m_names[m_value];
        }

        protected static int indexOf(string[] names, string name)
        {
            int index = Array.IndexOf(names, name);
            if (index < 0)
                throw new ArgumentException("No constant named " + name);
            return index;
        }
    }

    public sealed class TimeUnit : NamedValue
    {
        static readonly string[] Names = { "MINUTES", "HOURS", "DAYS", "WEEKS", "MONTHS", "PERCENT", "YEARS", "ELAPSED_MINUTES", "ELAPSED_HOURS", "ELAPSED_DAYS", "ELAPSED_WEEKS", "ELAPSED_MONTHS", "ELAPSED_YEARS", "ELAPSED_PERCENT" };

        TimeUnit(int value) : base(Names, value)
        {
        }

        /// <summary>
        /// Builds a new object on every call, and NamedValue overrides no Equals, so two instances
        /// of the same value compare unequal, unlike MPXJ's enum constants, which are single shared
        /// objects.
        /// </summary>
        public static TimeUnit getInstance(int value)
        {
            return new TimeUnit(value);
        }

        public static TimeUnit valueOf(string name)
        {
            return new TimeUnit(indexOf(Names, name));
        }
    }

    public sealed class RelationType : NamedValue
    {
        static readonly string[] Names = { "FF", "FS", "SF", "SS" };

        RelationType(int value) : base(Names, value)
        {
        }

        public static RelationType getInstance(int value)
        {
            return new RelationType(value);
        }
    }

    public sealed class TaskType : NamedValue
    {
        static readonly string[] Names = { "FIXED_UNITS", "FIXED_DURATION", "FIXED_WORK" };

        TaskType(int value) : base(Names, value)
        {
        }

        public static TaskType getInstance(int value)
        {
            return new TaskType(value);
        }
    }

    public sealed class Duration
    {
        readonly double m_duration;
        readonly TimeUnit m_units;

        Duration(double duration, TimeUnit units)
        {
            m_duration = duration;
            m_units = units;
        }

        public static Duration getInstance(double duration, TimeUnit units)
        {
            return new Duration(duration, units);
        }

        public double getDuration()
        {
            return m_duration;
        }

        public TimeUnit getUnits()
        {
            return m_units;
        }
    }

    /// <summary>
    /// Holds no settings in this stub, unlike MPXJ's ProjectConfig, so nothing such as automatic
    /// task numbering can be set through it.
    /// </summary>
    public class ProjectConfig
    {
    }

    public class ProjectFile
    {
        readonly java.util.List m_childTasks = new java.util.List();
        readonly ProjectConfig m_projectConfig = new ProjectConfig();
        internal readonly List<Task> m_allTasks = new List<Task>();

        public java.util.List getChildTasks()
        {
            return m_childTasks;
        }

        public ProjectConfig getProjectConfig()
        {
            return m_projectConfig;
        }

        public Task AddTask()
        {
            var task = new Task(this, null);
            m_childTasks.Add(task);
            return task;
        }

        public Task GetTaskByID(Integer id)
        {
            return m_allTasks.FirstOrDefault(task => Equals(task.getID(), id));
        }

        public Task GetTaskByUniqueID(Integer id)
        {
            return m_allTasks.FirstOrDefault(task => Equals(task.getUniqueID(), id));
        }
    }

    /// <summary>
    /// A link owned by its source task; the target task is the predecessor.
    /// </summary>
    public class Relation
    {
        readonly Task m_sourceTask;
        readonly Task m_targetTask;
        readonly RelationType m_type;
        readonly Duration m_lag;

        public Relation(Task sourceTask, Task targetTask, RelationType type, Duration lag)
        {
            m_sourceTask = sourceTask;
            m_targetTask = targetTask;
            m_type = type;
            m_lag = lag;
        }

        public Task getSourceTask() { return m_sourceTask; }
        public Task getTargetTask() { return m_targetTask; }
        public RelationType getType() { return m_type; }
        public Duration getLag() { return m_lag; }
    }

    public class Task
    {
        readonly ProjectFile m_project;
        readonly Task m_parentTask;
        readonly java.util.List m_childTasks = new java.util.List();
        readonly java.util.List m_predecessors = new java.util.List();
        Integer m_uniqueID, m_id;
        UUID m_guid;
        string m_name, m_notes, m_startText, m_finishText, m_durationText;
        Date m_start, m_finish;
        Duration m_duration, m_finishSlack;
        bool m_summary;
        TaskType m_type;

        /// <summary>
        /// Registers the task but sets no unique ID or ID, unlike MPXJ, which by default numbers
        /// each new task automatically; here both stay null until a setter is called, and
        /// GetTaskByUniqueID cannot find the task until then.
        /// </summary>
        internal Task(ProjectFile project, Task parentTask)
        {
            m_project = project;
            m_parentTask = parentTask;
            project.m_allTasks.Add(this);
        }

        public Task AddTask()
        {
            var task = new Task(m_project, this);
            m_childTasks.Add(task);
            return task;
        }

        /// <summary>
        /// Only appends to this task's own list: it records no successor on the target task and
        /// adds a second link even when one to the same target exists, unlike MPXJ, which keeps
        /// both sides and returns the existing link.
        /// </summary>
        public Relation addPredecessor(Task targetTask, RelationType type, Duration lag)
        {
            var relation = new Relation(this, targetTask, type, lag);
            m_predecessors.Add(relation);
            return relation;
        }

        public Task getParentTask() { return m_parentTask; }
        public java.util.List getChildTasks() { return m_childTasks; }
        public java.util.List getPredecessors() { return m_predecessors; }
        public Integer getUniqueID() { return m_uniqueID; }
        public void setUniqueID(Integer value) { m_uniqueID = value; }
        public Integer getID() { return m_id; }
        public void setID(Integer value) { m_id = value; }
        public UUID getGUID() { return m_guid; }
        public void setGUID(UUID value) { m_guid = value; }
        public string getName() { return m_name; }
        public void setName(string value) { m_name = value; }
        public string getNotes() { return m_notes; }
        public void setNotes(string value) { m_notes = value; }
        public Date getStart() { return m_start; }
        public void setStart(Date value) { m_start = value; }
        public string getStartText() { return m_startText; }
        public void setStartText(string value) { m_startText = value; }
        public Date getFinish() { return m_finish; }
        public void setFinish(Date value) { m_finish = value; }
        public string getFinishText() { return m_finishText; }
        public void setFinishText(string value) { m_finishText = value; }
        public Duration getFinishSlack() { return m_finishSlack; }
        public void setFinishSlack(Duration value) { m_finishSlack = value; }
        public Duration getDuration() { return m_duration; }
        public void setDuration(Duration value) { m_duration = value; }
        public string getDurationText() { return m_durationText; }
        public void setDurationText(string value) { m_durationText = value; }
        public bool getSummary() { return m_summary; }
        public void setSummary(bool value) { m_summary = value; }
        public TaskType getType() { return m_type; }
        public void setType(TaskType value) { m_type = value; }
    }
}

namespace net.sf.mpxj.reader
{
    public abstract class ProjectReader
    {
        public abstract ProjectFile read(string fileName);
    }

    public static class ProjectReaderUtility
    {
        /// <summary>
        /// Picks the reader by file extension.
        /// </summary>
        public static ProjectReader getProjectReader(string name)
        {
            string extension = Path.GetExtension(name).ToLowerInvariant();
            if (extension == ".xml")
                return new mspdi.MSPDIReader();
            throw new NotSupportedException("Cannot read files of type: " + extension);
        }
    }
}

namespace net.sf.mpxj.writer
{
    public abstract class ProjectWriter
    {
        public abstract void write(ProjectFile project, string fileName);
    }
}

namespace net.sf.mpxj.mspdi
{
    /// <summary>
    /// The MS Project version whose number the file's SaveVersion element carries.
    /// </summary>
    public enum SaveVersion
    {
        /// <summary>
        /// The only version this stub defines, while MPXJ's SaveVersion lists several releases.
        /// </summary>
        Project2013 = 15
    }

    /// <summary>
    /// MSPDI keeps durations as hours, minutes and seconds with a format code for the unit they
    /// were entered in, and link lags in tenths of a minute. A working day has 8 hours, a week 5
    /// days, a month 20 days; years have no code of their own and are kept as months.
    /// </summary>
    static class MspdiFormat
    {
        internal static readonly XNamespace Ns = "http://schemas.microsoft.com/project";
        // Indexed by TimeUnit value.
        static readonly int[] Codes = { 3, 5, 7, 9, 11, 19, 11, 4, 6, 8, 10, 12, 12, 20 };
        /// <summary>
        /// Fixed factors of 480 minutes a day, 2400 a week and 9600 a month; MPXJ takes minutes per
        /// day, minutes per week and days per month from the project's properties instead, whose
        /// defaults these equal.
        /// </summary>
        static readonly double[] Minutes = { 1, 60, 480, 2400, 9600, 1, 115200, 1, 60, 1440, 10080, 43200, 525600, 1 };

        internal static double toMinutes(Duration duration)
        {
            return duration.getDuration() * Minutes[duration.getUnits().getValue()];
        }

        internal static int code(Duration duration)
        {
            return Codes[duration.getUnits().getValue()];
        }

        internal static Duration fromMinutes(double minutes, int code)
        {
            // A code missing from the table, such as one of MSPDI's estimated-duration codes,
            // falls back to days here rather than to its own unit: for example, 960 minutes with
            // an unknown code reads back as 2 DAYS, while code 5 gives index 1, HOURS, so 150
            // minutes becomes 2.5 hours.
            int unit = Array.IndexOf(Codes, code);
            if (unit < 0)
                unit = 2;
            return Duration.getInstance(minutes / Minutes[unit], TimeUnit.getInstance(unit));
        }
    }

    public class MSPDIWriter : ProjectWriter
    {
        SaveVersion m_saveVersion = SaveVersion.Project2013;

        public void setSaveVersion(SaveVersion version)
        {
            m_saveVersion = version;
        }

        public override void write(ProjectFile project, string fileName)
        {
            var ns = MspdiFormat.Ns;
            var tasks = new XElement(ns + "Tasks");
            writeTasks(tasks, project.getChildTasks(), 1);
            new XDocument(new XElement(ns + "Project", new XElement(ns + "SaveVersion", (int)m_saveVersion), tasks)).Save(fileName);
        }

        static XElement optional(string name, object value)
        {
            return value == null ? null : new XElement(MspdiFormat.Ns + name, value);
        }

        static string date(Date value)
        {
            return value == null ? null : value.ToDateTime().ToString("yyyy-MM-ddTHH:mm:ss");
        }

        static void writeTasks(XElement tasks, java.util.List children, int outlineLevel)
        {
            foreach (Task task in children)
            {
                var duration = task.getDuration();
                double minutes = duration == null ? 0 : MspdiFormat.toMinutes(duration);
                tasks.Add(new XElement(MspdiFormat.Ns + "Task",
                    optional("UID", task.getUniqueID()?.intValue()),
                    optional("GUID", task.getGUID()?.toString()),
                    optional("ID", task.getID()?.intValue()),
                    optional("Name", task.getName()),
                    optional("Type", task.getType()?.getValue()),
                    optional("OutlineLevel", outlineLevel),
                    optional("Start", date(task.getStart())),
                    optional("Finish", date(task.getFinish())),
                    optional("Duration", duration == null ? null : string.Format("PT{0}H{1}M{2}S", (long)(minutes / 60), (long)(minutes % 60), System.Math.Round(minutes * 60 % 60))),
                    optional("DurationFormat", duration == null ? (int?)null : MspdiFormat.code(duration)),
                    optional("Summary", task.getSummary() ? 1 : 0),
                    optional("Notes", task.getNotes()),
                    task.getPredecessors().ToIEnumerable<Relation>().Select(relation => new XElement(MspdiFormat.Ns + "PredecessorLink",
                        optional("PredecessorUID", relation.getTargetTask().getUniqueID().intValue()),
                        optional("Type", relation.getType().getValue()),
                        optional("LinkLag", relation.getLag() == null ? 0 : System.Math.Round(MspdiFormat.toMinutes(relation.getLag()) * 10)),
                        optional("LagFormat", relation.getLag() == null ? 7 : MspdiFormat.code(relation.getLag()))))));
                writeTasks(tasks, task.getChildTasks(), outlineLevel + 1);
            }
        }
    }

    public class MSPDIReader : ProjectReader
    {
        public override ProjectFile read(string fileName)
        {
            var root = XDocument.Load(fileName).Root;
            var ns = root.Name.Namespace;
            var project = new ProjectFile();
            // The last task read at each outline level; a task's parent is the last one above it.
            var outline = new List<Task>();
            var links = new List<KeyValuePair<Task, XElement>>();
            foreach (var element in root.Elements(ns + "Tasks").Elements(ns + "Task"))
            {
                int level = System.Math.Max(1, (int?)element.Element(ns + "OutlineLevel") ?? 1);
                if (outline.Count >= level)
                    outline.RemoveRange(level - 1, outline.Count - level + 1);
                var task = outline.Count == 0 ? project.AddTask() : outline[outline.Count - 1].AddTask();
                outline.Add(task);

                int? uid = (int?)element.Element(ns + "UID"), id = (int?)element.Element(ns + "ID");
                task.setUniqueID(uid == null ? null : new Integer(uid.Value));
                task.setID(id == null ? null : new Integer(id.Value));
                var guid = (string)element.Element(ns + "GUID");
                task.setGUID(string.IsNullOrEmpty(guid) ? null : UUID.fromString(guid));
                task.setName((string)element.Element(ns + "Name"));
                task.setNotes((string)element.Element(ns + "Notes"));
                task.setType(TaskType.getInstance((int?)element.Element(ns + "Type") ?? 0));
                task.setStart(((DateTime?)element.Element(ns + "Start"))?.ToJavaDate());
                task.setFinish(((DateTime?)element.Element(ns + "Finish"))?.ToJavaDate());
                var duration = (string)element.Element(ns + "Duration");
                if (duration != null)
                    task.setDuration(MspdiFormat.fromMinutes(XmlConvert.ToTimeSpan(duration).TotalMinutes, (int?)element.Element(ns + "DurationFormat") ?? 7));
                var summary = (string)element.Element(ns + "Summary");
                task.setSummary(summary == "1" || summary == "true");
                links.AddRange(element.Elements(ns + "PredecessorLink").Select(link => new KeyValuePair<Task, XElement>(task, link)));
            }
            foreach (var link in links)
            {
                var predecessor = project.GetTaskByUniqueID(new Integer((int)link.Value.Element(ns + "PredecessorUID")));
                if (predecessor == null)
                    continue;
                link.Key.addPredecessor(predecessor,
                    RelationType.getInstance((int?)link.Value.Element(ns + "Type") ?? 1),
                    MspdiFormat.fromMinutes(((double?)link.Value.Element(ns + "LinkLag") ?? 0) / 10, (int?)link.Value.Element(ns + "LagFormat") ?? 7));
            }
            return project;
        }
    }
}
