/*
 * Checks the project library's conversions against a small hand-made XML plan. Each path is
 * expected to give back the same three tasks, parent links and one dependency: reading the XML,
 * exporting the whole project to JSON and reading it back, writing a flat task-list JSON out as
 * XML, and exporting JSON or the project straight to XML. Further cases pin down how a task tree
 * is rebuilt from JSON when parents come late, point at themselves or are missing. They also check
 * that missing or unparsable JSON yields an empty project and that an unwritable XML target
 * throws. Temporary files get unique names so no run reuses another's output.
 */
using System;
using System.IO;
using System.Linq;
using MPXJLib;
using Xunit;

public class ProjectTests
{
    static readonly string Sample = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "house.xml");

    static string TempFile(string extension)
    {
        // A fresh Guid keeps every path unique, and with an empty extension the result names a
        // directory that does not exist.
        return Path.Combine(Path.GetTempPath(), Guid.NewGuid() + extension);
    }

    // The hand-made sample: summary 1 holding 2 and 3, and 3 after 2 (FS, 2 days lag).
    static void AssertSample(YZProjectFile project)
    {
        Assert.Equal(new[] { 1, 2, 3 }, project.AllTasks.Select(t => t.UniqueID).OrderBy(i => i));
        var summary = project.AllTasks.Single(t => t.UniqueID == 1);
        var walls = project.AllTasks.Single(t => t.UniqueID == 3);
        Assert.Equal("Build house", summary.Name);
        Assert.True(summary.Summary);
        Assert.Equal(YZTaskType.FIXED_DURATION, summary.Type);
        Assert.Equal(new DateTime(2026, 3, 2, 8, 0, 0), summary.Start);
        Assert.Equal(new DateTime(2026, 3, 13, 17, 0, 0), summary.Finish);
        Assert.Equal(1, walls.ParentTask);
        Assert.Equal(YZTaskType.FIXED_WORK, walls.Type);
        Assert.Equal(5, walls.Duration.Duration);
        Assert.Equal(YZTimeUnit.DAYS, walls.Duration.Units);
        // The sample holds exactly one relation, with task 3 as its source and task 2 as its
        // target.
        var link = Assert.Single(project.GetRelations());
        Assert.Equal(3, link.SourceTaskUniqueID);
        Assert.Equal(2, link.TargetTaskUniqueID);
        Assert.Equal(YZRelationype.FS, link.Type);
        Assert.Equal(2, link.Lag.Duration);
        Assert.Equal(YZTimeUnit.DAYS, link.Lag.Units);
    }

    [Fact]
    public void ReadsProjectFile()
    {
        var project = new YZProjectFile(Sample);
        AssertSample(project);
        // The first task in the flat list is the summary, and its GUID and notes must survive
        // reading unchanged.
        Assert.Equal("6f1c2a3e-0d1b-4c5e-9f7a-1b2c3d4e5f60", project.AllTasks[0].GUID);
        Assert.Equal("Whole job", project.AllTasks[0].Notes);
        // In list order, the children of task 1 carry the IDs 2 and 3.
        Assert.Equal(new[] { 2, 3 }, project.AllTasks.Where(t => t.ParentTask == 1).Select(t => t.ID));
    }

    [Fact]
    public void JsonRoundTripRebuildsTree()
    {
        string json = TempFile(".json");
        new YZProjectFile(Sample).ExportProjectToJson(json);
        var project = YZProjectUtil.DeserializeProjectFromJson(json);
        AssertSample(project);
        // After reading the JSON back, the summary is the only root and holds tasks 2 and 3 in
        // that order.
        var root = Assert.Single(project.ChildTasks);
        Assert.Equal(new[] { 2, 3 }, root.ChildTasks.Select(t => t.UniqueID));
        // Saved again from the rebuilt tree, each task is still in the JSON once.
        project.ExportProjectToJson(json);
        root = Assert.Single(YZProjectUtil.DeserializeProjectFromJson(json).ChildTasks);
        Assert.Equal(new[] { 2, 3 }, root.ChildTasks.Select(t => t.UniqueID));
    }

    [Fact]
    public void TaskListJsonExportsToXml()
    {
        string json = TempFile(".json"), xml = TempFile(".xml");
        new YZProjectFile(Sample).ExportAllTasksToJson(json);
        // An empty project is enough here because this overload reads the task-list JSON and
        // writes the XML.
        new YZProjectFile().ExportProjectToXml(json, xml);
        var back = new YZProjectFile(xml);
        AssertSample(back);
        Assert.Equal(new[] { 2, 3 }, back.AllTasks.Where(t => t.ParentTask == 1).Select(t => t.UniqueID));
        // A child listed before its parent still lands under it.
        const string length = "\"Duration\":{\"Duration\":1,\"Units\":2},\"FinishSlack\":{\"Duration\":0,\"Units\":2}";
        File.WriteAllText(json, "[{\"UniqueID\":5,\"ID\":2,\"ParentTask\":3," + length + "},{\"UniqueID\":3,\"ID\":1," + length + "}]");
        new YZProjectFile().ExportProjectToXml(json, xml);
        // Task 5 was listed before task 3, yet in the XML written from the list it still has 3 as
        // its parent.
        Assert.Equal(3, new YZProjectFile(xml).AllTasks.Single(t => t.UniqueID == 5).ParentTask);
    }

    [Fact]
    public void JsonProjectExportsToXml()
    {
        string json = TempFile(".json"), xml = TempFile(".xml");
        new YZProjectFile(Sample).ExportProjectToJson(json);
        // A project rebuilt from its own JSON must write XML that reads back as the same sample.
        YZProjectUtil.DeserializeProjectFromJson(json).ExportProjectToXml(xml);
        AssertSample(new YZProjectFile(xml));
        // Straight from the project file, subtasks and their links are written too.
        new YZProjectFile(Sample).ExportProjectToXml(xml);
        AssertSample(new YZProjectFile(xml));
        // A file that cannot be written fails instead of passing as written.
        Assert.ThrowsAny<IOException>(() => new YZProjectFile(Sample).ExportProjectToXml(Path.Combine(TempFile(""), "out.xml")));
    }

    [Fact]
    public void TreeRebuildDefersChildrenAndRootsSelfParents()
    {
        string json = TempFile(".json");
        // 5 comes before its parent 3, 7 names itself, 9 names a parent that is not listed.
        File.WriteAllText(json, "{\"AllTasks\":[{\"UniqueID\":5,\"ParentTask\":3},{\"UniqueID\":3},{\"UniqueID\":6,\"ParentTask\":5},{\"UniqueID\":7,\"ParentTask\":7},{\"UniqueID\":9,\"ParentTask\":42}]}");
        var project = YZProjectUtil.DeserializeProjectFromJson(json);
        // Roots keep their listing order: 3, then self-parented 7, then 9, whose parent is not
        // listed, while 5 is not a root.
        Assert.Equal(new[] { 3, 7, 9 }, project.ChildTasks.Select(t => t.UniqueID));
        var five = Assert.Single(project.ChildTasks[0].ChildTasks);
        Assert.Equal(5, five.UniqueID);
        Assert.Equal(6, Assert.Single(five.ChildTasks).UniqueID);
    }

    [Fact]
    public void MissingOrBrokenJsonGivesEmptyProject()
    {
        string broken = TempFile(".json");
        File.WriteAllText(broken, "{ not json");
        // The first path is a fresh name that is never written, so it covers the missing-file
        // case, and the second covers unparsable text.
        foreach (var path in new[] { TempFile(".json"), broken })
        {
            var project = YZProjectUtil.DeserializeProjectFromJson(path);
            Assert.Empty(project.AllTasks);
            Assert.Empty(project.ChildTasks);
        }
    }
}
