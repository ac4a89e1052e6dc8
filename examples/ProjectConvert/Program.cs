using System;
using System.IO;
using MPXJLib;

// Reads the project file named on the command line and writes it next to it as JSON and as
// MS Project XML.
class Program
{
    static void Main(string[] args)
    {
        string source = Path.GetFullPath(args[0]);
        string stem = Path.Combine(Path.GetDirectoryName(source), Path.GetFileNameWithoutExtension(source));
        var project = new YZProjectFile(source);
        project.ExportProjectToJson(stem + ".json");
        YZProjectUtil.DeserializeProjectFromJson(stem + ".json").ExportProjectToXml(stem + ".converted.xml");
        Console.WriteLine("tasks: {0}, links: {1}", project.AllTasks.Count, project.GetRelations().Count);
        Console.WriteLine("written: {0}.json, {0}.converted.xml", stem);
    }
}
