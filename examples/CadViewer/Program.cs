using System;
using System.Windows.Forms;
using SYNEVAN;

// Shows the CAD viewer panel in a Form and opens the drawing named on the command line.
static class Program
{
    [STAThread]
    static void Main(string[] args)
    {
        var viewer = new OdaCadSharpClr();
        var form = new Form { Text = "CadViewer", Width = 800, Height = 600 };
        var panel = viewer.getRenderPanel();
        panel.Dock = DockStyle.Fill;
        form.Controls.Add(panel);
        viewer.setMeterProgressCallback(progress => Console.WriteLine("progress: {0:0}%", progress));
        form.Shown += (sender, e) => Console.WriteLine("opened {0}: {1}", args[0], viewer.openCadFile(args[0]));
        Application.Run(form);
    }
}
