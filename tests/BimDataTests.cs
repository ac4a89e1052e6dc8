/*
 * Fixture and data-side tests for the model library. xUnit runs the fixture constructor for every
 * test. The constructor closes any open model, binds a view to a fresh data object, and shows the
 * view's render panel and a tree in a form. It then finds the native view state registered for the
 * panel's window handle and opens the sample model. BimDataTests then calls the load and query
 * interfaces and checks return values, filled lists and tree node counts against the contents of
 * that sample.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SYNEVAN;
using Xunit;

// A host's setup: data and view bound, the panel in a Form, the sample model open.
public class BimFixture
{
    /// <summary>
    /// Resolved against the test output directory, so the sample must sit at data/office.bim beside
    /// the test binaries.
    /// </summary>
    protected static readonly string Model = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "office.bim");
    protected readonly IBIMDataCLR data = new IBIMDataCLR();
    protected readonly IBIMViewCLR view = new IBIMViewCLR();
    protected readonly TreeView tree = new TreeView();
    /// <summary>
    /// Looked up once per fixture, after the form is shown, so tests can read rendering effects
    /// directly instead of through the view API.
    /// </summary>
    protected readonly OSGViewState native;

    public BimFixture()
    {
        // Clearing models first leaves the sample, opened at the end of the constructor, as the
        // only model when a test begins.
        data.dataLoad().closeAllModel();
        view.bindData(data);
        new Form { Controls = { view.getRenderPanel(), tree } }.Show();
        native = OSGViewState.ByWindow[view.getRenderPanel().Handle];
        Assert.True(data.dataLoad().openModel(Model, true));
    }

    /// <summary>
    /// Sorting both sides ignores order but not repeats: {"b","a"} equals {"a","b"}, while
    /// {"a","a"} against {"a"} fails.
    /// </summary>
    protected static void AssertSet(IEnumerable<string> expected, IEnumerable<string> actual)
    {
        Assert.Equal(expected.OrderBy(g => g), actual.OrderBy(g => g));
    }

    /// <summary>
    /// Keeps the list's order, so assertions built on it also check the order in which a query
    /// filled the list.
    /// </summary>
    protected static List<string> Guids(List<sEntityAttribute> atts)
    {
        return atts.Select(a => a.m_GUID).ToList();
    }
}

public class BimDataTests : BimFixture
{
    IBIMDataQueryCLR query => data.dataQuery();

    [Fact]
    public void OpensAndClosesModelsAndRefreshesTrees()
    {
        // A unique temporary name keeps runs apart; the single tab-separated record adds component
        // annex-1 on a floor named Annex, which the sample lacks.
        string annex = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".bim");
        File.WriteAllText(annex, "component\tGUID=annex-1\tName=Annex wall\tFloor=Annex\n");
        // Built before the annex opens; the counts below show the tree is rebuilt on each open and
        // close, going from two floor nodes to three and back.
        view.viewControl().createCompTree(new List<MModelKeyType> { MModelKeyType.MFloor }, tree);
        Assert.Equal(2, tree.Nodes.Count);

        Assert.False(data.dataLoad().openModel(Model + ".missing", true));
        Assert.Equal(2, tree.Nodes.Count);
        Assert.True(data.dataLoad().openModel(new List<string> { Model, annex }, false));
        Assert.True(query.isElementExist("annex-1"));
        Assert.Equal(3, tree.Nodes.Count);

        Assert.True(data.dataLoad().closeModel(annex));
        Assert.False(query.isElementExist("annex-1"));
        // The annex is already closed, so a second close reports false.
        Assert.False(data.dataLoad().closeModel(annex));
        Assert.Equal(2, tree.Nodes.Count);
        Assert.True(data.dataLoad().closeModels(new List<string> { Model }));
        Assert.Empty(tree.Nodes);

        // Checks that closeAllModel removes elements from queries, not only nodes from the tree.
        data.dataLoad().openModel(Model, true);
        data.dataLoad().closeAllModel();
        Assert.False(query.isElementExist("wall-1"));

        // A disposed view lets go of the data and of its panel.
        view.Dispose();
        Assert.Null(native.Data);
        Assert.True(view.getRenderPanel().IsDisposed);
    }

    [Fact]
    public void GetsElementParameters()
    {
        var att = new sEntityAttribute();
        // With the third argument true the parameter groups are filled, Identity then Dimensions,
        // so index 1 holds Length; with false the list stays empty.
        Assert.True(query.getElementParameter("wall-1", att, true));
        Assert.Equal(("Wall north", "Level 1", "Architecture", "Walls", "101", "Office"), (att.m_name, att.m_floor, att.m_domain, att.m_category, att.m_ID, att.m_project));
        Assert.Equal(new[] { "Identity", "Dimensions" }, att.m_allparameter.Select(p => p.m_paragroup));
        Assert.Equal("12000", att.m_allparameter[1].m_parameter["Length"]);

        var plain = new sEntityAttribute();
        Assert.True(query.getElementParameter("wall-1", plain, false));
        Assert.Empty(plain.m_allparameter);
        // An unknown GUID yields false.
        Assert.False(query.getElementParameter("nothing", new sEntityAttribute(), true));
        Assert.True(query.isElementExist("duct-1"));
        Assert.False(query.isElementExist("nothing"));
    }

    [Fact]
    public void GetsMembersOfGroupsAndAssemblies()
    {
        var group = new List<sEntityAttribute>();
        var assembly = new List<sEntityAttribute>();
        var template = new List<sEntityAttribute>();
        Assert.True(query.getModelGroupRelParameter("grp-1", group, false));
        Assert.True(query.getAssemblyRelParameter("asm-1", assembly, false));
        // Given the assembly's GUID, the template query returns the same members, in the same
        // order, as the assembly query.
        Assert.True(query.getTemplateRelParameter("asm-1", template, false));
        Assert.Equal(new[] { "stair-1", "rail-1" }, Guids(group));
        Assert.Equal(new[] { "beam-1", "beam-2" }, Guids(assembly));
        Assert.Equal(Guids(assembly), Guids(template));
        // An assembly GUID is not accepted by the model-group query.
        Assert.False(query.getModelGroupRelParameter("asm-1", new List<sEntityAttribute>(), false));
    }

    [Fact]
    public void ListsParameterGroupNames()
    {
        var names = new List<string>();
        Assert.True(query.getParameterGroupName(names));
        Assert.Equal(new[] { "Identity", "Dimensions" }, names);
    }

    [Fact]
    public void SearchesPartOrWholeText()
    {
        var found = new List<string>();
        // Partial matching ignores case here: lower-case "wall" matches both wall names.
        Assert.True(query.obscureComponentSearch("wall", MSearchKeyType.MName, found));
        Assert.Equal(new[] { "wall-1", "wall-2" }, found);
        found.Clear();
        // Whole-text matching: no component name is exactly "Wall".
        Assert.False(query.accurateComponentSearch("Wall", MSearchKeyType.MName, found));
        Assert.True(query.accurateComponentSearch("MEP", MSearchKeyType.MDomain, found));
        Assert.Equal(new[] { "duct-1" }, found);
        found.Clear();
        Assert.True(query.obscureModelGroupSearch("Stair", MSearchKeyType.MCategory, found));
        // found was not cleared after the previous search, so results append and the category and
        // ID matches each add grp-1.
        Assert.True(query.accurateModelGroupSearch("900", MSearchKeyType.MID, found));
        Assert.Equal(new[] { "grp-1", "grp-1" }, found);
    }

    [Fact]
    public void ListsAllElementsOfEachKind()
    {
        var all = new List<sEntityAttribute>();
        var ungrouped = new List<sEntityAttribute>();
        Assert.True(query.getAllComponentParameter(all, true, false));
        // Swapping the flag pair drops the members of grp-1; Except keeps the order of the full
        // list, so the result must be that list minus stair-1 and rail-1.
        Assert.True(query.getAllComponentParameter(ungrouped, false, true));
        Assert.Equal(8, all.Count);
        Assert.Equal(Guids(all).Except(new[] { "stair-1", "rail-1" }), Guids(ungrouped));

        var groups = new List<sEntityAttribute>();
        var assemblies = new List<sEntityAttribute>();
        var axes = new List<sEntityAttribute>();
        var rooms = new List<sEntityAttribute>();
        Assert.True(query.getAllModelGroupParameter(groups, false));
        Assert.True(query.getAllAssemblyParameter(assemblies, false));
        Assert.True(query.getAllAxisGridParameter(axes, false));
        Assert.True(query.getAllRoomSpaceParameter(rooms, false));
        Assert.Equal(new[] { "grp-1" }, Guids(groups));
        Assert.Equal(new[] { "asm-1" }, Guids(assemblies));
        Assert.Equal(new[] { "axis-a", "axis-1" }, Guids(axes));
        Assert.Equal(new[] { "room-1" }, Guids(rooms));

        var storeys = new List<sStoreyAttribute>();
        Assert.True(query.getAllStoreyParameter(storeys));
        // Level 2 starts at 3.5, where Level 1 ends: elevation 0.0 plus height 3.5.
        Assert.Equal(new[] { ("Level 1", 0.0, 3.5), ("Level 2", 3.5, 3.2) }, storeys.Select(s => (s.m_name, s.m_elevation, s.m_height)));
    }

    [Fact]
    public void SetsLanguage()
    {
        // The setting is static, so it outlives the test and is left at MChinese.
        Configuration.setLanguageType(MLanguageType.MEnglish);
        Assert.Equal(MLanguageType.MEnglish, Configuration.getLanguageType());
        Configuration.setLanguageType(MLanguageType.MChinese);
        Assert.Equal(MLanguageType.MChinese, Configuration.getLanguageType());
    }
}
