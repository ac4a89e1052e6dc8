/*
 * Converts MPXJ project schedules to a flat JSON task list and back, and writes them out as MS
 * Project XML. Reading goes through YZProjectUtil.ReadProject, whose ProjectFile YZProjectFile
 * wraps; YZTask copies each MPXJ task and, recursively, its children, and AllTasks is then a
 * parent-first flattening of that tree. JSON stores only AllTasks, with each task's ParentTask
 * unique ID standing in for the omitted child lists, so reading JSON rebuilds the tree by
 * attaching tasks under their parents. Export recreates the tree in a new MPXJ ProjectFile through
 * the CopyTask extension, then adds links from every task's Predecessors and saves with
 * MSPDIWriter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using java.util;
using net.sf.mpxj.MpxjUtilities;
using Newtonsoft.Json;
using net.sf.mpxj;
using net.sf.mpxj.reader;
using net.sf.mpxj.writer;
using net.sf.mpxj.mspdi;

namespace MPXJLib
{
    public class YZProjectUtil
    {
        /// <summary>
        /// Reads a saved YZProjectFile and builds ChildTasks from its flat AllTasks, since
        /// ChildTasks is not in the JSON. A missing file, bad JSON or any other exception yields an
        /// empty project rather than an error.
        /// </summary>
        public static YZProjectFile DeserializeProjectFromJson(string path)
        {
            try
            {
                var json = File.ReadAllText(path);
                var projectFile = JsonConvert.DeserializeObject<YZProjectFile>(json);
                List<YZTask> taskTree = new List<YZTask>();
                contructTaskTree(projectFile.AllTasks, ref taskTree);
                projectFile.ChildTasks = taskTree;
                return projectFile;
            }
            catch (Exception)
            {
                return new YZProjectFile();
            }
        }

        /// <summary>
        /// Depth-first search of taskTree for the node whose UniqueID equals task.ParentTask; the
        /// task is appended to that node's ChildTasks and true is returned at the first match.
        /// False means the parent has not been placed in the tree yet.
        /// </summary>
        static bool attachChildNode(YZTask task, ref List<YZTask> taskTree)
        {
            foreach (var item in taskTree)
            {
                if (item.UniqueID == task.ParentTask)
                {
                    item.ChildTasks.Add(task);
                    return true;
                }
                if (item.ChildTasks.Count > 0)
                {
                    List<YZTask> childTree = item.ChildTasks;
                    bool child = attachChildNode(task, ref childTree);
                    if (child)
                        return child;
                }
            }
            return false;
        }

        /// <summary>
        /// Builds a forest from a flat list in rounds. A task becomes a root when it has no
        /// ParentTask, when its parent's UniqueID is not among the input tasks, or when it names
        /// itself as parent; any other task goes under its parent if that parent is already placed,
        /// else waits for the next round. Example: input [C under B, B under A, A]: round one makes
        /// A a root and defers C and B; round two defers C again and puts B under A; round three
        /// puts C under B.
        /// </summary>
        static void contructTaskTree(List<YZTask> tasks, ref List<YZTask> taskTree)
        {
            List<YZTask> noFindParentTasks = new List<YZTask>();
            // Taken once from the full input, so a parent deferred to a later round still counts
            // as present.
            List<int> ids = tasks.Select(p => p.UniqueID).ToList();
            while (tasks.Count > 0)
            {
                noFindParentTasks = new List<YZTask>();
                foreach (var aTask in tasks)
                {
                    if (aTask.ParentTask != null)
                    {
                        if (ids.Contains((int)aTask.ParentTask))
                        {
                            // A task naming itself as parent skips this branch and becomes a root.
                            if (aTask.UniqueID != aTask.ParentTask || aTask.ParentTask == null)
                            {
                                var attached = attachChildNode(aTask, ref taskTree);
                                if (!attached)
                                    noFindParentTasks.Add(aTask);
                                continue;
                            }
                        }
                    }
                    taskTree.Add(aTask);
                }
                // Only the deferred tasks go round again; the loop ends after a round that defers
                // none.
                tasks = noFindParentTasks;
            }
        }

        /// <summary>
        /// MPXJ's ProjectReaderUtility picks a reader suited to the file, which then parses it into
        /// an MPXJ ProjectFile.
        /// </summary>
        public static ProjectFile ReadProject(string sourceFile)
        {
            var reader = ProjectReaderUtility.getProjectReader(sourceFile);
            return reader.read(sourceFile);
        }
    }

    public class YZProjectFile
    {
        public List<YZTask> AllTasks { get; set; }
        /// <summary>
        /// Left out of JSON; rebuilt from the tasks' ParentTask links when read back.
        /// </summary>
        [JsonIgnore]
        public List<YZTask> ChildTasks { get; set; }
        /// <summary>
        /// Name and MPPFilePath are public fields, which Json.NET serialises along with AllTasks.
        /// </summary>
        public string Name;
        /// <summary>
        /// An MPXJ object kept only in memory and not written to JSON.
        /// </summary>
        [JsonIgnore]
        public ProjectConfig ProjectConfig { get; set; }
        public string MPPFilePath;

        public YZProjectFile()
        {
            AllTasks = new List<YZTask>();
            ChildTasks = new List<YZTask>();
        }
        /// <summary>
        /// Reads the schedule at the path with ReadProject and copies it through the ProjectFile
        /// constructor.
        /// </summary>
        public YZProjectFile(string projectFilePath) : this(YZProjectUtil.ReadProject(projectFilePath))
        {
        }

        public YZProjectFile(ProjectFile copy) : this()
        {
            // Each YZTask copies its own subtree, so the tree is complete before GetAllTasks
            // flattens it.
            ChildTasks = copy.getChildTasks().ToIEnumerable<Task>().Select(task => new YZTask(task)).ToList();
            AllTasks = GetAllTasks();
            ProjectConfig = copy.getProjectConfig();
        }

        /// <summary>
        /// Flattens the tree parent-first. These are the same objects held by ChildTasks, so the
        /// tree keeps its children; the JSON holds no nested copies because a task's child list is
        /// not serialised.
        /// </summary>
        List<YZTask> GetAllTasks()
        {
            return ChildTasks.SelectMany(task => GetTasks(task)).ToList();
        }

        /// <summary>
        /// Concatenates every task's Predecessors in AllTasks order, with no de-duplication.
        /// </summary>
        public List<YZRelation> GetRelations()
        {
            return AllTasks.SelectMany(task => task.Predecessors).ToList();
        }

        /// <summary>
        /// Pre-order: a task comes before its descendants. Example: A with children B (child D) and
        /// C gives A, B, D, C.
        /// </summary>
        List<YZTask> GetTasks(YZTask task)
        {
            List<YZTask> result = new List<YZTask>();
            result.Add(task);
            foreach (var item in task.ChildTasks)
            {
                result.AddRange(GetTasks(item));
            }
            return result;
        }

        /// <summary>
        /// Same parent search as YZProjectUtil's, used here when rebuilding from a JSON task list.
        /// </summary>
        bool attachChildNode(YZTask task, ref List<YZTask> taskTree)
        {
            foreach (var item in taskTree)
            {
                if (item.UniqueID == task.ParentTask)
                {
                    item.ChildTasks.Add(task);
                    return true;
                }
                if (item.ChildTasks.Count > 0)
                {
                    List<YZTask> childTree = item.ChildTasks;
                    bool child = attachChildNode(task, ref childTree);
                    if (child)
                        return child;
                }
            }
            return false;
        }

        /// <summary>
        /// Same round-based tree building as YZProjectUtil's, used by ReadTasksFromJson.
        /// </summary>
        void contructTaskTree(List<YZTask> tasks, ref List<YZTask> taskTree)
        {
            List<YZTask> noFindParentTasks = new List<YZTask>();
            List<int> ids = tasks.Select(p => p.UniqueID).ToList();
            while (tasks.Count > 0)
            {
                noFindParentTasks = new List<YZTask>();
                foreach (var aTask in tasks)
                {
                    if (aTask.ParentTask != null)
                    {
                        if (ids.Contains((int)aTask.ParentTask))
                        {
                            if (aTask.UniqueID != aTask.ParentTask || aTask.ParentTask == null)
                            {
                                var attached = attachChildNode(aTask, ref taskTree);
                                if (!attached)
                                    noFindParentTasks.Add(aTask);
                                continue;
                            }
                        }
                    }
                    taskTree.Add(aTask);
                }
                tasks = noFindParentTasks;
            }
        }


        /// <summary>
        /// Builds a new MPXJ project from ChildTasks and the relations held in AllTasks, then
        /// writes it as MSPDI XML with the Project 2013 save version.
        /// </summary>
        public void ExportProjectToXml(string path)
        {
            try
            {
                ProjectFile mpxjProject = new ProjectFile();
                // Only top-level tasks are added here; CopyTask adds each child under its copied
                // parent.
                foreach (var item in ChildTasks)
                {
                    var task = mpxjProject.AddTask();
                    task.CopyTask(item);
                }
                // Links are added only after every task exists, so a relation can refer to any
                // task in the tree.
                var relations = GetRelations();
                foreach (var item in relations)
                {
                    // Tasks are looked up by ID first, then by UniqueID when that finds none; a
                    // relation whose two tasks are not both found is dropped.
                    var sourceTask = mpxjProject.GetTaskByID(new java.lang.Integer(item.SourceTaskID));
                    var targetTask = mpxjProject.GetTaskByID(new java.lang.Integer(item.TargetTaskID));
                    sourceTask = sourceTask ?? mpxjProject.GetTaskByUniqueID(new java.lang.Integer(item.SourceTaskUniqueID));
                    targetTask = targetTask ?? mpxjProject.GetTaskByUniqueID(new java.lang.Integer(item.TargetTaskUniqueID));
                    // The relation's source task gets the target as its predecessor; the type goes
                    // across by YZRelationype's numeric value.
                    if (sourceTask != null && targetTask != null)
                        sourceTask.AddPredecessor(targetTask, RelationType.getInstance((int)item.Type), item.Lag.ConverToDuration());
                }
                var writer = new MSPDIWriter();
                writer.setSaveVersion(SaveVersion.Project2013);
                writer.write(mpxjProject, path);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Replaces ChildTasks with the tree read from a JSON task list, and AllTasks with the same
        /// tasks so the links come from the JSON, before writing the XML.
        /// </summary>
        public void ExportProjectToXml(string fromJsonFilepath, string toXmlFilePath)
        {
            ChildTasks = ReadTasksFromJson(fromJsonFilepath);
            AllTasks = GetAllTasks();
            ExportProjectToXml(toXmlFilePath);
        }

        /// <summary>
        /// Serialises AllTasks, Name and MPPFilePath, but not ChildTasks or ProjectConfig. A
        /// relative path lands under the application base directory; Path.Combine keeps an absolute
        /// path unchanged.
        /// </summary>
        public void ExportProjectToJson(string path)
        {
            var json = JsonConvert.SerializeObject(this);
            File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path), json);
        }

        /// <summary>
        /// Writes only the flat list, the format ExportProjectToXml(string, string) reads back.
        /// </summary>
        public void ExportAllTasksToJson(string path)
        {
            var json = JsonConvert.SerializeObject(AllTasks);
            File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path), json);
        }

        /// <summary>
        /// Any read or parse failure gives an empty list, so the export that follows writes a
        /// project with no tasks.
        /// </summary>
        List<YZTask> ReadTasksFromJson(string path)
        {
            try
            {
                var json = File.ReadAllText(path);
                var tasks = JsonConvert.DeserializeObject<List<YZTask>>(json);
                List<YZTask> taskTree = new List<YZTask>();
                contructTaskTree(tasks, ref taskTree);
                return taskTree;
            }
            catch (Exception)
            {
                return new List<YZTask>();
            }
        }
    }

    public static class MpxjProjectExtension
    {
        /// <summary>
        /// Copies a YZTask's fields onto an MPXJ task, then adds and fills a child task for each
        /// YZTask child, recreating the whole subtree. Predecessors are not copied here;
        /// ExportProjectToXml adds them afterwards.
        /// </summary>
        public static void CopyTask(this Task task, YZTask yzTask)
        {
            task.setUniqueID(new java.lang.Integer(yzTask.UniqueID));
            task.setID(new java.lang.Integer(yzTask.ID));
            // An empty GUID, as YZTask.CopyTask stores when MPXJ had none, is written back as
            // null; any other value must parse as a UUID or the call throws.
            task.setGUID(string.IsNullOrEmpty(yzTask.GUID) ? null : java.util.UUID.fromString(yzTask.GUID));
            task.setName(yzTask.Name);
            // default(DateTime) is how YZTask.CopyTask keeps a missing date.
            task.setStart(yzTask.Start == default(DateTime) ? null : yzTask.Start.ToJavaDate());
            task.setFinish(yzTask.Finish == default(DateTime) ? null : yzTask.Finish.ToJavaDate());
            task.setDuration(yzTask.Duration.ConverToDuration());
            task.setDurationText(yzTask.DurationText);
            task.setNotes(yzTask.Notes);
            
            task.setStartText(yzTask.StartText);
            task.setFinishSlack(yzTask.FinishSlack.ConverToDuration());
            task.setFinishText(yzTask.FinishText);
            task.setSummary(yzTask.Summary);
            // The enum's numeric value is passed across, so YZTaskType numbers have to line up
            // with MPXJ's task type values.
            task.setType(TaskType.getInstance((int)yzTask.Type));
            yzTask.ChildTasks.ForEach(yzChildTask =>
            {
                var childTask = task.AddTask();
                childTask.CopyTask(yzChildTask);
            });
        }

        public static void AddPredecessor(this Task task, Task targetTask, RelationType type, Duration lag)
        {
            task.addPredecessor(targetTask, type, lag);
        }

        /// <summary>
        /// The receiving instance is not used; the result comes only from the numeric value of
        /// yzrelationType.
        /// </summary>
        public static RelationType ConverType(this RelationType type, YZRelationype yzrelationType)
        {
            return RelationType.getInstance((int)yzrelationType);
        }
    }

    public class YZDuration
    {
        public double Duration { get; set; }

        public YZTimeUnit Units { get; set; }

        /// <summary>
        /// A null MPXJ duration becomes 0 days. Json.NET, finding no parameterless constructor,
        /// calls this one with null and then sets Duration and Units from the JSON.
        /// </summary>
        public YZDuration(Duration lag)
        {
            if (lag == null)
            {
                Duration = 0;
                Units = YZTimeUnit.DAYS;
            }
            else
            {
                Duration = lag.getDuration();
                // Units comes from MPXJ's numeric unit value, while ConverToDuration goes back by
                // name, so the round trip relies on YZTimeUnit matching TimeUnit in both values
                // and names.
                Units = (YZTimeUnit)lag.getUnits().getValue();
            }
        }

        public Duration ConverToDuration()
        {
            // Example: Units DAYS gives TimeUnit.valueOf("DAYS"); a name TimeUnit lacks makes
            // valueOf throw.
            return net.sf.mpxj.Duration.getInstance(Duration, TimeUnit.valueOf(Units.ToString()));
        }
    }

    /// <summary>
    /// One predecessor link as MPXJ reported it; on export the source task receives the target task
    /// as its predecessor.
    /// </summary>
    public class YZRelation
    {
        public YZRelation()
        {
        }

        public string SourceTaskName { get; set; }

        public string TargetTaskName { get; set; }

        public YZDuration Lag { get; set; }

        public int SourceTaskUniqueID { get; set; }

        public int TargetTaskUniqueID { get; set; }

        public YZRelationype Type { get; set; }

        /// <summary>
        /// Export finds tasks by these IDs first and falls back to the unique IDs only when that
        /// fails.
        /// </summary>
        public int SourceTaskID { get; set; }

        public int TargetTaskID { get; set; }
    }

    public class YZTask
    {
        public YZTask()
        {
            ChildTasks = new List<YZTask>();
            Predecessors = new List<YZRelation>();
        }

        public YZTask(net.sf.mpxj.Task task) : this()
        {
            this.CopyTask(task);
        }

        /// <summary>
        /// Copies fields in order inside one try; an exception at any step is swallowed and leaves
        /// only the fields set before it, so a task whose type fails to parse keeps no predecessors
        /// or children.
        /// </summary>
        public void CopyTask(net.sf.mpxj.Task task)
        {
            try
            {
                // Only the parent's UniqueID is kept; rebuilding the tree from JSON matches on it.
                ParentTask = task.getParentTask() == null
                    ? (int?)null
                    : task.getParentTask().getUniqueID().intValue();
                UniqueID = task.getUniqueID().intValue();
                ID = task.getID().intValue();
                // Missing GUIDs and dates become an empty string and default(DateTime), which
                // MpxjProjectExtension.CopyTask turns back into null.
                GUID = task.getGUID() == null ? "" : task.getGUID().toString();
                Name = task.getName();
                Notes = task.getNotes();
                Start = task.getStart() == null ? new DateTime() : task.getStart().ToDateTime();
                StartText = task.getStartText();
                Finish = task.getFinish() == null ? new DateTime() : task.getFinish().ToDateTime();
                FinishSlack = new YZDuration(task.getFinishSlack());
                FinishText = task.getFinishText();
                Duration = new YZDuration(task.getDuration());
                DurationText = task.getDurationText();
                Summary = task.getSummary();
                // Parsed by name, so MPXJ's type name has to be one of YZTaskType's member names;
                // otherwise the parse throws.
                Type = (YZTaskType)Enum.Parse(typeof(YZTaskType), task.getType().toString());
                Predecessors.AddRange(task.getPredecessors().ToIEnumerable<Relation>().Select(p => new YZRelation
                {
                    Lag = new YZDuration(p.getLag()),
                    SourceTaskUniqueID = p.getSourceTask().getUniqueID().intValue(),
                    SourceTaskID = p.getSourceTask().getID().intValue(),
                    SourceTaskName = p.getSourceTask().getName(),
                    TargetTaskUniqueID = p.getTargetTask().getUniqueID().intValue(),
                    TargetTaskID = p.getTargetTask().getID().intValue(),
                    TargetTaskName = p.getTargetTask().getName(),
                    Type = (YZRelationype)Enum.Parse(typeof(YZRelationype), p.getType().toString())
                }));
                // Each child is wrapped through the YZTask constructor, which recurses, so the
                // whole subtree is copied.
                if (task.getChildTasks() != null && !task.getChildTasks().isEmpty())
                    ChildTasks.AddRange(task.getChildTasks().ToIEnumerable<net.sf.mpxj.Task>().Select(p => new YZTask(p)));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// UniqueID of the parent, or null for a top-level task; since ChildTasks is not
        /// serialised, this is all the JSON holds of the hierarchy.
        /// </summary>
        public int? ParentTask { get; set; }
        [JsonIgnore]
        public List<YZTask> ChildTasks { get; set; }
        public YZDuration Duration { get; set; }
        public string DurationText { get; set; }
        public DateTime Finish { get; set; }
        public YZDuration FinishSlack { get; set; }
        public string FinishText { get; set; }
        public string GUID { get; set; }
        public int ID { get; set; }
        public bool Milestone { get; set; }
        public string Name { get; set; }
        public string Notes { get; set; }
        public List<YZRelation> Predecessors { get; set; }
        public string Project { get; set; }
        public DateTime Start { get; set; }
        public string StartText { get; set; }
        public bool Summary { get; set; }
        public YZTaskType Type { get; set; }
        /// <summary>
        /// The key that ParentTask values and relation lookups refer to.
        /// </summary>
        public int UniqueID { get; set; }
    }

    /// <summary>
    /// Names are matched when copying from MPXJ; numeric values reach RelationType.getInstance on
    /// export.
    /// </summary>
    public enum YZRelationype
    {
        FF = 0,
        FS = 1,
        SF = 2,
        SS = 3
    }

    public enum YZTaskType
    {
        FIXED_UNITS = 0,
        FIXED_DURATION = 1,
        FIXED_WORK = 2
    }

    /// <summary>
    /// Read from MPXJ by number and converted back by name; see YZDuration.
    /// </summary>
    public enum YZTimeUnit
    {
        MINUTES = 0,
        HOURS = 1,
        DAYS = 2,
        WEEKS = 3,
        MONTHS = 4,
        PERCENT = 5,
        YEARS = 6,
        ELAPSED_MINUTES = 7,
        ELAPSED_HOURS = 8,
        ELAPSED_DAYS = 9,
        ELAPSED_WEEKS = 10,
        ELAPSED_MONTHS = 11,
        ELAPSED_YEARS = 12,
        ELAPSED_PERCENT = 13
    }
}
