/*
 * Rendering-side tests on the same fixture. Each test drives the view through the control, camera,
 * setting, growth or measure object the view hands out, then reads the native view state to see
 * the effect. Several tests check that calls work only in the right camera mode: the navigator and
 * clip plane need the orbit camera, while gravity and avatar loading need the person camera.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SYNEVAN;
using Xunit;

public class BimViewTests : BimFixture
{
    /// <summary>
    /// The eight component GUIDs of the sample; the axes and the room are not in it, so assertions
    /// that every component is hidden or transparent compare against this list.
    /// </summary>
    static readonly string[] Components = { "wall-1", "wall-2", "col-1", "stair-1", "rail-1", "beam-1", "beam-2", "duct-1" };
    IBIMViewControlCLR control => view.viewControl();
    IBIMViewCameraCLR camera => view.viewCamera();

    /// <summary>
    /// A zero-filled stream; tests rely only on its length, and Bytes(0) gives an empty one.
    /// </summary>
    static MemoryStream Bytes(int count)
    {
        return new MemoryStream(new byte[count]);
    }

    [Fact]
    public void SavesAndLoadsViewState()
    {
        var saved = view.saveViewState();
        camera.zoomIn();
        // Restoring the state saved before zoomIn puts the camera back at the home distance.
        view.loadViewState(saved);
        Assert.Equal(OSGViewState.HomeDistance, native.Distance);
        view.screenShot();
        view.renderOneFrame();
        // Each call is counted once in the native state.
        Assert.Equal((1, 1), (native.ScreenShots, native.Frames));
    }

    [Fact]
    public void SetsLightAndBackground()
    {
        var setting = view.viewSetting();
        setting.lightOnOrOff(false);
        Assert.False(native.Light);
        setting.lightOnOrOff(true);
        Assert.True(native.Light);
        var original = setting.getBackgroundColor();
        setting.setBackgroundColor(Color.FromArgb(255, 10, 20, 30));
        Assert.Equal(Color.FromArgb(255, 10, 20, 30), setting.getBackgroundColor());
        // Reverting returns to the colour read before the change, not to a fixed value.
        setting.revertBackgroundColor();
        Assert.Equal(original, setting.getBackgroundColor());
    }

    [Fact]
    public void CoversAndClearsColours()
    {
        control.coverColor("walls", Color.Red, new List<string> { "wall-1", "wall-2" });
        control.coverColor("glass", Color.FromArgb(128, 0, 0, 255), new List<string> { "duct-1" });
        control.coverColor("beams", Color.Green, new List<string> { "beam-1" });
        Assert.Equal(new[] { "wall-1", "wall-2" }, native.Colors["walls"].Value);
        // Colour channels are stored scaled to 0..1, so Red's channel of 255 becomes 1f.
        Assert.Equal(1f, native.Colors["walls"].Key.r);
        control.clearColor("beams");
        // With false only the entry whose colour has alpha 128 survives; true then removes it as
        // well.
        control.clearColor(false);
        Assert.Equal(new[] { "glass" }, native.Colors.Keys);
        control.clearColor(true);
        Assert.Empty(native.Colors);
    }

    [Fact]
    public void HighlightsAndMakesTransparent()
    {
        // With both flags on, the two elements are highlighted, all eight components turn
        // transparent and the located list holds the two in the given order.
        control.highlight(new List<string> { "wall-1", "col-1" }, true, true);
        AssertSet(new[] { "wall-1", "col-1" }, native.Highlighted);
        AssertSet(Components, native.Transparent);
        Assert.Equal(new[] { "wall-1", "col-1" }, native.Located);
        // The single-GUID call with both flags off replaces the earlier highlight and clears
        // transparency.
        control.highlight("duct-1", false, false);
        Assert.Equal(new[] { "duct-1" }, native.Highlighted);
        Assert.Empty(native.Transparent);
        control.unHighlight();
        Assert.Empty(native.Highlighted);
        control.transparent();
        AssertSet(Components, native.Transparent);
        control.unTransparent();
        Assert.Empty(native.Transparent);
        control.setTransparency(0.2f);
        Assert.Equal(0.2f, native.Transparency);
        control.revertTransparency();
        Assert.Equal(OSGViewState.DefaultTransparency, native.Transparency);
    }

    [Fact]
    public void ShowsAndHides()
    {
        control.highlight("wall-1", false, false);
        control.hideSelect();
        Assert.Equal(new[] { "wall-1" }, native.Hidden);
        // show(true, false) unhides everything, then hideUnselect hides every component except the
        // still-highlighted wall-1.
        control.show(true, false);
        control.hideUnselect(false, false);
        AssertSet(Components.Skip(1), native.Hidden);
        // With true the listed elements leave the hidden set: seven hidden minus col-1, wall-2 and
        // duct-1 leaves four.
        control.hideAssigned(new List<string> { "col-1", "wall-2" }, true);
        control.hideAssigned("duct-1", true);
        AssertSet(new[] { "stair-1", "rail-1", "beam-1", "beam-2" }, native.Hidden);
        // With false the elements are hidden instead, axis-a included.
        control.hideAssigned("wall-1", false);
        control.hideAssigned(new List<string> { "axis-a" }, false);
        Assert.Contains("wall-1", native.Hidden);
        control.show(false, true);
        Assert.DoesNotContain("axis-a", native.Hidden);
        // With a false first flag every component and both axes are hidden, but not the room; with
        // true they are all shown again.
        control.showHideEach(false, true, true);
        AssertSet(Components.Concat(new[] { "axis-a", "axis-1" }), native.Hidden);
        control.showHideEach(true, true, true);
        Assert.Empty(native.Hidden);
    }

    [Fact]
    public void TreesFollowCheckBoxes()
    {
        Assert.True(control.createCompTree(new List<MModelKeyType> { MModelKeyType.MFloor, MModelKeyType.MCategory }, tree));
        // Attached after the tree is built, so only later check changes reach the control.
        tree.AfterCheck += (sender, e) => control.controlTreeChanged(e);
        Assert.Equal(new[] { "Level 1", "Level 2" }, tree.Nodes.Cast<TreeNode>().Select(n => n.Text));
        var walls = tree.Nodes[0].Nodes[0];
        Assert.Equal(("Walls", 2), (walls.Text, walls.Nodes.Count));

        // Unchecking a category hides its elements and unchecks its leaves, while Level 1 stays
        // checked.
        walls.Checked = false;
        AssertSet(new[] { "wall-1", "wall-2" }, native.Hidden);
        Assert.All(walls.Nodes.Cast<TreeNode>(), n => Assert.False(n.Checked));
        Assert.True(tree.Nodes[0].Checked);
        foreach (TreeNode category in tree.Nodes[1].Nodes)
            category.Checked = false;
        // A floor unchecks once all its categories are unchecked; checking one leaf rechecks its
        // category and unhides that element.
        Assert.False(tree.Nodes[1].Checked);
        walls.Nodes[0].Checked = true;
        Assert.True(walls.Checked);
        Assert.DoesNotContain("wall-1", native.Hidden);

        // Showing everything also rechecks every node.
        control.show(true, false);
        Assert.Empty(native.Hidden);
        Assert.True(walls.Nodes[1].Checked && tree.Nodes[1].Checked);

        var axes = new TreeView();
        Assert.True(control.createAxisTree(axes));
        Assert.Equal(new[] { "A", "1" }, axes.Nodes.Cast<TreeNode>().Select(n => n.Text));
        control.destroyTree(tree);
        Assert.Empty(tree.Nodes);
        // Destroying the component tree leaves only the axis tree registered.
        Assert.Single(native.Trees);
    }

    [Fact]
    public void CameraModesGateTheirCalls()
    {
        // No camera mode is active yet, so navigator creation fails and gravity is ignored.
        Assert.False(camera.createCubeNavigator(Bytes(1), Bytes(1), Bytes(1), Bytes(1), Bytes(1), Bytes(1), Bytes(1), "png"));
        camera.enableGravity(true);
        Assert.False(native.Gravity);

        // The orbit camera uses manipulator 0, turns on multiple and related picking and hides
        // room-1.
        Assert.True(camera.activeOrbitCamera(true));
        Assert.Equal(0, native.Manipulator);
        Assert.True(native.MultiplePick && native.PickRelation);
        Assert.Contains("room-1", native.Hidden);
        // Avatar loading is refused in orbit mode.
        Assert.False(camera.loadModel(Bytes(3), "obj", Bytes(2), "png"));
        camera.zoomOut();
        Assert.True(native.Distance > OSGViewState.HomeDistance);
        // Returning home before zoomIn makes the distance fall below home instead of just back
        // towards it.
        camera.revertHomePosition();
        camera.zoomIn();
        Assert.True(native.Distance < OSGViewState.HomeDistance);

        // The person camera uses manipulator 1 and turns multiple picking off; the clip plane
        // cannot be activated in it.
        Assert.True(camera.activePersonCamera(false));
        Assert.Equal(1, native.Manipulator);
        Assert.False(native.MultiplePick);
        camera.activeCubeClipPlane();
        Assert.False(native.ClipPlane);
    }

    [Fact]
    public void OrbitAndPersonSettings()
    {
        camera.activeOrbitCamera(true);
        camera.activeCubeClipPlane();
        camera.showCubeClipPlane(false);
        // Active but not drawn after showCubeClipPlane(false).
        Assert.True(native.ClipPlane && !native.ClipPlaneShown);
        camera.closeCubeClipPlane();
        Assert.False(native.ClipPlane);
        // One empty image, here the fourth, makes navigator creation fail.
        Assert.False(camera.createCubeNavigator(Bytes(1), Bytes(1), Bytes(1), Bytes(0), Bytes(1), Bytes(1), Bytes(1), "png"));
        Assert.True(camera.createCubeNavigator(Bytes(1), Bytes(2), Bytes(3), Bytes(4), Bytes(5), Bytes(6), Bytes(7), "png"));
        // Lengths 1 to 7 show each stream was kept in its argument slot.
        Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7 }, native.Navigator.Select(i => i.Length));
        camera.showCubeNavigator(false);
        Assert.False(native.NavigatorShown);
        camera.setLeftMouseOperation(MSLeftMouseOperation.MPan);
        // The enum is stored as its integer value.
        Assert.Equal((int)MSLeftMouseOperation.MPan, native.LeftMouseOperation);

        camera.activePersonCamera(true);
        camera.enableGravity(true);
        camera.enableConllision(true);
        camera.enableThirdPerson(true);
        camera.enableMouseOperation(true);
        Assert.True(native.Gravity && native.Collision && native.ThirdPerson && native.MouseOperation);
        Assert.True(camera.loadModel(Bytes(3), "obj", Bytes(2), "png"));
        // The avatar keeps the three-byte model stream; switching back to orbit drops it.
        Assert.Equal(3, native.Avatar.Length);
        camera.activeOrbitCamera(false);
        Assert.Null(native.Avatar);
    }

    [Fact]
    public void GetsSelection()
    {
        control.highlight(new List<string> { "duct-1", "wall-2" }, false, false);
        var guids = new List<string>();
        // Selection order follows the highlight order.
        Assert.True(camera.getSelectResult(guids));
        Assert.Equal(new[] { "duct-1", "wall-2" }, guids);
        var all = new List<sEntityAttribute>();
        var first = new List<sEntityAttribute>();
        Assert.True(camera.getSelectParameter(all, false, true));
        // With (true, false) only the first selected element comes back; (false, true) returns all
        // of them with parameter groups filled.
        Assert.True(camera.getSelectParameter(first, true, false));
        Assert.Equal(new[] { "duct-1", "wall-2" }, Guids(all));
        Assert.Equal("D1", all[0].m_allparameter[0].m_parameter["Mark"]);
        Assert.Equal(new[] { "duct-1" }, Guids(first));
        control.unHighlight();
        // With nothing highlighted the query returns false.
        Assert.False(camera.getSelectResult(new List<string>()));
    }

    [Fact]
    public void GrowthShowsWhatHasBegun()
    {
        var growth = view.viewGrowth();
        var day = new System.DateTime(2026, 5, 1);
        // The walls grow over the first two days, beam-1 over days five to six.
        growth.setGrowState(new List<string> { "wall-1", "wall-2" }, QGrowthType.QBottomUp, day, day.AddDays(2));
        growth.setGrowState("beam-1", QGrowthType.QTopDown, day.AddDays(5), day.AddDays(6));
        growth.startGrowAnimation();
        // Starting hides every component, not only those with a grow state.
        AssertSet(Components, native.Hidden);
        // One day in, the walls have begun and show, while beam-1 stays hidden until its start
        // day, which counts as begun.
        growth.gotoGrowAnimation(day.AddDays(1));
        Assert.DoesNotContain("wall-1", native.Hidden);
        Assert.Contains("beam-1", native.Hidden);
        growth.gotoGrowAnimation(day.AddDays(5));
        Assert.DoesNotContain("beam-1", native.Hidden);
        // Finishing shows everything and stops growing; clearGrowState then drops the schedules.
        growth.finishGrowAnimation();
        Assert.Empty(native.Hidden);
        Assert.False(native.Growing);
        growth.clearGrowState();
        Assert.Empty(native.GrowStates);
    }

    [Fact]
    public void MeasureTypeComesBack()
    {
        var measure = view.viewMeasure();
        // Each measure type is opened in turn and must be read back.
        foreach (MSMeasureType type in System.Enum.GetValues(typeof(MSMeasureType)))
        {
            measure.openMeasureFunction(type);
            Assert.Equal(type, measure.getMeasureType());
        }
        Assert.True(native.Measuring);
        measure.endMeasureProcess();
        measure.closeMeasureFunction();
        // Ending the process is counted once, and closing turns measuring off.
        Assert.Equal((false, 1), (native.Measuring, native.MeasuresEnded));
    }
}
