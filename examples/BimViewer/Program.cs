/*
 * Binds a fresh view to a fresh data object, opens the first argument as a model, builds a
 * component tree grouped by floor then category, passes tree check changes back to the view,
 * prints counts and runs the form.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using SYNEVAN;

// A Form with the render panel and a component tree for the model file named on the command line.
static class Program
{
    [STAThread]
    static void Main(string[] args)
    {
        var data = new IBIMDataCLR();
        var view = new IBIMViewCLR();
        view.bindData(data);
        var tree = new TreeView { Dock = DockStyle.Left, Width = 250 };
        var panel = view.getRenderPanel();
        panel.Dock = DockStyle.Fill;
        // WinForms docks the control added last first, so the tree takes the left 250 pixels
        // before the panel fills the rest.
        var form = new Form { Text = "BimViewer", Width = 1000, Height = 700, Controls = { panel, tree } };
        Console.WriteLine("opened {0}: {1}", args[0], data.dataLoad().openModel(args[0], true));
        view.viewControl().createCompTree(new List<MModelKeyType> { MModelKeyType.MFloor, MModelKeyType.MCategory }, tree);
        tree.AfterCheck += (sender, e) => view.viewControl().controlTreeChanged(e);
        var components = new List<sEntityAttribute>();
        data.dataQuery().getAllComponentParameter(components, false, false);
        Console.WriteLine("components: {0}, floors in the tree: {1}", components.Count, tree.Nodes.Count);
        Application.Run(form);
    }
}
