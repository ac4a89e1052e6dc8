/*
 * Checks that the CAD viewer wrapper passes file opening, render settings and panel input through
 * to the native view state it drives. Each test builds a fresh viewer, puts its render panel on a
 * shown form and collects every progress value the viewer reports. The assertions then read the
 * recorded YZOdaState: open flag, file, window handle, size, update count, rotations, zooms and
 * home presses. Panel input is simulated by calling the panel's protected event methods, so the
 * viewer's own handlers run just as they would for real mouse and key input.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using SYNEVAN;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class CadViewerTests
{
    static readonly string Drawing = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "plan.dxf");
    readonly OdaCadSharpClr viewer = new OdaCadSharpClr();
    /// <summary>
    /// Field initializers run in declaration order, so this reads the list only after the viewer
    /// above has been constructed.
    /// </summary>
    readonly YZOdaState native = YZOdaState.Created.Last();
    readonly Panel panel;
    readonly List<float> progress = new List<float>();

    public CadViewerTests()
    {
        panel = viewer.getRenderPanel();
        // Showing the form makes the panel visible, which the focus check after the middle-button
        // press needs.
        new Form { Controls = { panel } }.Show();
        viewer.setMeterProgressCallback(progress.Add);
    }

    // What a user's mouse and keys do to the panel: the panel raises its events.
    static void Raise(Control control, string method, EventArgs e)
    {
        // Looks up the protected overload whose parameter type is exactly the runtime type of e,
        // so MouseEventArgs picks OnMouseMove(MouseEventArgs) and KeyEventArgs picks
        // OnKeyDown(KeyEventArgs).
        typeof(Control).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { e.GetType() }, null).Invoke(control, new object[] { e });
    }

    [Fact]
    public void OpensAndClosesDrawing()
    {
        Assert.True(viewer.openCadFile(Drawing));
        Assert.True(native.Open);
        Assert.Equal(Drawing, native.File);
        Assert.Equal(panel.Handle, native.Window);
        // The native state holds height first, then width.
        Assert.Equal((panel.Height, panel.Width), (native.Height, native.Width));
        Assert.True(native.Updates > 0);
        Assert.Equal(100f, progress.Last());
        viewer.closeCadFile();
        Assert.False(native.Open);
    }

    [Fact]
    public void MissingDrawingDoesNotOpen()
    {
        Assert.False(viewer.openCadFile(Drawing + ".missing"));
        Assert.False(native.Open);
        // A failed open must not report any progress at all, not even zero.
        Assert.Empty(progress);
    }

    [Fact]
    public void RenderModeAndBackgroundReachView()
    {
        viewer.SetRenderMode(3);
        viewer.setBackgroundColor(10, 20, 30);
        Assert.Equal(YZRenderMode.FlatShaded, native.RenderMode);
        Assert.Equal((10, 20, 30), native.Background);
    }

    [Fact]
    public void MouseWheelResizeAndHomeDriveView()
    {
        Assert.True(viewer.openCadFile(Drawing));
        // This move sets the position that the middle-button press and drag start from.
        Raise(panel, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, 5, 6, 0));
        Raise(panel, "OnMouseDown", new MouseEventArgs(MouseButtons.Middle, 1, 5, 6, 0));
        Assert.True(panel.Focused);
        Raise(panel, "OnMouseMove", new MouseEventArgs(MouseButtons.Middle, 0, 15, 26, 0));
        Raise(panel, "OnMouseUp", new MouseEventArgs(MouseButtons.Middle, 1, 15, 26, 0));
        // One middle-button drag from (5, 6) to (15, 26) is recorded as a single rotation holding
        // both end points.
        Assert.Equal((5, 6, 15, 26), Assert.Single(native.Rotations));

        int updates = native.Updates;
        Raise(panel, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 15, 26, 0));
        Raise(panel, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, 30, 40, 0));
        Assert.Single(native.Rotations);
        // A left-button drag adds no rotation, but the move still triggers exactly one view
        // update.
        Assert.Equal(updates + 1, native.Updates);

        Raise(panel, "OnMouseWheel", new MouseEventArgs(MouseButtons.None, 0, 0, 0, 120));
        // The zoom is recorded at (30, 40), the last position the mouse moved to, not at the (0,
        // 0) in the wheel event, together with the wheel delta of 120.
        Assert.Equal((30, 40, 120), Assert.Single(native.Zooms));

        panel.Size = new System.Drawing.Size(321, 123);
        // Setting the panel to 321 by 123 must reach the view as height 123 and width 321.
        Assert.Equal((123, 321), (native.Height, native.Width));

        Raise(panel, "OnKeyDown", new KeyEventArgs(Keys.Home));
        Assert.Equal(1, native.Homes);
    }
}
