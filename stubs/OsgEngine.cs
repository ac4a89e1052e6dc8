// Stand-in for the native BIM rendering engine under SYNEVAN (a renderer, not rebuilt here).
// The data core really loads the plain model files that the README describes and answers from
// what it loaded. The view core draws nothing: it keeps each view's state (visibility, highlight,
// selection, transparency, colours, background, light, camera, grow states, measuring, trees) in
// an OSGViewState, which OSGViewState.ByWindow finds by the view's window, so tests can read it.
// Each native struct is a handle to that managed state.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Globalization;
using System.Runtime.InteropServices;
using osg;
using osgGA;

static unsafe class NativeHandle
{
    internal static IntPtr handle(object state)
    {
        return GCHandle.ToIntPtr(GCHandle.Alloc(state));
    }

    // Every native struct here holds one field: the handle to its state.
    internal static T* alloc<T>(IntPtr handle) where T : unmanaged
    {
        var pointer = (T*)Marshal.AllocHGlobal(sizeof(T));
        *(IntPtr*)pointer = handle;
        return pointer;
    }

    internal static T get<T>(IntPtr handle)
    {
        return (T)GCHandle.FromIntPtr(handle).Target;
    }
}

public enum OSGElementKind
{
    Component,
    ModelGroup,
    Assembly,
    AxisGrid,
    RoomSpace,
    Storey
}

public enum OSGKeyType
{
    Project,
    Floor,
    Domain,
    Category,
    Name,
    ID,
    GUID
}

/// <summary>
/// One element of a loaded model, as the model file gives it.
/// </summary>
public class OSGElement
{
    static readonly string[] Fields = { "GUID", "ID", "Name", "Floor", "Domain", "Category", "Project", "Group", "Assembly", "Elevation", "Height" };

    public OSGElementKind Kind;
    public string Model, GUID, ID, Name, Floor, Domain, Category, Project, Group, Assembly;
    public double Elevation, Height;
    public readonly Dictionary<string, Dictionary<string, string>> Parameters = new Dictionary<string, Dictionary<string, string>>();

    public string field(OSGKeyType key)
    {
        return (string)typeof(OSGElement).GetField(key.ToString()).GetValue(this);
    }

    /// <summary>
    /// Reads a line: the kind, then tab-separated Field=value pairs, where a field written
    /// Group:Name is a parameter of that parameter group. Throws on anything else.
    /// </summary>
    internal static OSGElement parse(string model, string line)
    {
        var fields = line.Split('\t');
        var element = new OSGElement { Kind = (OSGElementKind)Enum.Parse(typeof(OSGElementKind), fields[0], true), Model = model };
        foreach (var field in fields.Skip(1))
        {
            int equals = field.IndexOf('=');
            string key = field.Substring(0, equals), value = field.Substring(equals + 1);
            int colon = key.IndexOf(':');
            if (colon > 0)
            {
                string group = key.Substring(0, colon);
                if (!element.Parameters.ContainsKey(group))
                    element.Parameters[group] = new Dictionary<string, string>();
                element.Parameters[group][key.Substring(colon + 1)] = value;
            }
            else if (Array.IndexOf(Fields, key) >= 0)
            {
                var info = typeof(OSGElement).GetField(key);
                info.SetValue(element, Convert.ChangeType(value, info.FieldType, CultureInfo.InvariantCulture));
            }
            else
                throw new FormatException("Unknown field " + key);
        }
        if (string.IsNullOrEmpty(element.GUID))
            throw new FormatException("An element needs a GUID");
        return element;
    }
}

public class OSGDataState
{
    public readonly List<OSGElement> Elements = new List<OSGElement>();
    /// <summary>The open model files (full paths), each with whether its graphics were loaded.</summary>
    public readonly Dictionary<string, bool> Models = new Dictionary<string, bool>();

    internal OSGElement find(string guid)
    {
        return Elements.FirstOrDefault(element => element.GUID == guid);
    }

    internal List<OSGElement> ofKind(OSGElementKind kind)
    {
        return Elements.Where(element => element.Kind == kind).ToList();
    }
}

public unsafe struct IOSGDataCore
{
    IntPtr m_state;

    internal OSGDataState state => NativeHandle.get<OSGDataState>(m_state);

    /// <summary>
    /// Loads all the files, or none when one of them cannot be read. A file already open is
    /// loaded again.
    /// </summary>
    public bool openModels(string[] files, bool loadGraph)
    {
        var models = files.Select(Path.GetFullPath).ToList();
        var loaded = new List<OSGElement>();
        try
        {
            foreach (var model in models)
                loaded.AddRange(File.ReadAllLines(model).Where(line => line.Trim().Length > 0 && !line.StartsWith("#")).Select(line => OSGElement.parse(model, line)));
        }
        catch (Exception)
        {
            return false;
        }
        var data = state;
        data.Elements.RemoveAll(element => models.Contains(element.Model));
        data.Elements.AddRange(loaded);
        models.ForEach(model => data.Models[model] = loadGraph);
        return true;
    }

    /// <summary>
    /// Closes all the files, or none when one of them is not open.
    /// </summary>
    public bool closeModels(string[] files)
    {
        var data = state;
        var models = files.Select(Path.GetFullPath).ToList();
        if (!models.All(data.Models.ContainsKey))
            return false;
        models.ForEach(model => data.Models.Remove(model));
        data.Elements.RemoveAll(element => models.Contains(element.Model));
        return true;
    }

    public void closeAllModel()
    {
        state.Models.Clear();
        state.Elements.Clear();
    }

    public OSGElement findElement(string guid)
    {
        return state.find(guid);
    }

    public OSGElement[] getElements(OSGElementKind kind)
    {
        return state.ofKind(kind).ToArray();
    }

    /// <summary>
    /// The elements that belong to the model group (or the assembly) with the given GUID.
    /// </summary>
    public OSGElement[] getMembers(OSGElementKind kind, string guid)
    {
        return state.Elements.Where(element => guid != null && (kind == OSGElementKind.ModelGroup ? element.Group : element.Assembly) == guid).ToArray();
    }

    public string[] getParameterGroupNames()
    {
        return state.Elements.SelectMany(element => element.Parameters.Keys).Distinct().ToArray();
    }

    /// <summary>
    /// GUIDs of the elements whose field equals the text (accurate) or holds it, in any case.
    /// </summary>
    public string[] search(OSGElementKind kind, OSGKeyType key, string text, bool accurate)
    {
        return getElements(kind).Where(element => element.field(key) != null && (accurate ? element.field(key) == text : element.field(key).IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0)).Select(element => element.GUID).ToArray();
    }
}

public static unsafe class DataCoreModule
{
    static IOSGDataCore* s_instance;

    /// <summary>
    /// The one data core of the process.
    /// </summary>
    public static IOSGDataCore* GetInstance()
    {
        if (s_instance == null)
            s_instance = NativeHandle.alloc<IOSGDataCore>(NativeHandle.handle(new OSGDataState()));
        return s_instance;
    }
}

public class OSGViewState
{
    public static readonly Dictionary<IntPtr, OSGViewState> ByWindow = new Dictionary<IntPtr, OSGViewState>();
    public const float DefaultTransparency = 0.5f;
    public const double HomeDistance = 100;
    public static readonly Vec4 DefaultBackground = new Vec4(0.2f, 0.2f, 0.3f, 1);

    public OSGDataState Data;
    public readonly HashSet<string> Hidden = new HashSet<string>(), Highlighted = new HashSet<string>(), Transparent = new HashSet<string>();
    public readonly List<string> Selected = new List<string>();
    public readonly Dictionary<string, KeyValuePair<Vec4, string[]>> Colors = new Dictionary<string, KeyValuePair<Vec4, string[]>>();
    public float Transparency = DefaultTransparency;
    public Vec4 Background = DefaultBackground;
    public bool Light = true;
    public int Frames, ScreenShots;

    public int Manipulator = -1;
    public double Distance = HomeDistance;
    public bool MultiplePick, PickRelation;
    public string[] Located;
    public bool ClipPlane, ClipPlaneShown, NavigatorShown;
    public byte[][] Navigator;
    public int LeftMouseOperation;
    public bool Gravity, Collision, ThirdPerson, MouseOperation;
    public byte[] Avatar;

    public readonly Dictionary<string, (int Type, long Begin, long End)> GrowStates = new Dictionary<string, (int, long, long)>();
    public bool Growing;

    public int MeasureType;
    public bool Measuring;
    public int MeasuresEnded;

    public readonly Dictionary<ulong, (OSGElementKind Kind, OSGKeyType[] Order)> Trees = new Dictionary<ulong, (OSGElementKind, OSGKeyType[])>();
    public ulong LastTree;

    internal List<OSGElement> elements(OSGElementKind kind)
    {
        return Data == null ? new List<OSGElement>() : Data.ofKind(kind);
    }

    internal IEnumerable<string> guids(OSGElementKind kind)
    {
        return elements(kind).Select(element => element.GUID);
    }
}

public unsafe struct IOSGViewCore
{
    IntPtr m_state;

    OSGViewState state => NativeHandle.get<OSGViewState>(m_state);

    public void bindDataCore(IOSGDataCore* core) { state.Data = core->state; }
    public void unbindDataCore() { state.Data = null; }
    public IOSGStateController* getStateController() { return NativeHandle.alloc<IOSGStateController>(m_state); }
    public IOSGCameraRoaming* getCameraRoaming() { return NativeHandle.alloc<IOSGCameraRoaming>(m_state); }

    /// <summary>
    /// The camera position, as bytes that loadViewState takes back.
    /// </summary>
    public byte[] saveViewState() { return BitConverter.GetBytes(state.Distance); }
    public void loadViewState(byte[] data) { state.Distance = BitConverter.ToDouble(data, 0); }
    public void screenShot() { state.ScreenShots++; }
    public void renderOneFrame() { state.Frames++; }

    public void turnOnLight() { state.Light = true; }
    public void turnOffLight() { state.Light = false; }
    public void setBackgroundColor(Vec4 color) { state.Background = color; }
    public Vec4 getBackgroundColor() { return state.Background; }
    public void revertBackgroundColor() { state.Background = OSGViewState.DefaultBackground; }

    public void setGrowState(string[] guids, int type, long begin, long end)
    {
        foreach (var guid in guids)
            state.GrowStates[guid] = (type, begin, end);
    }

    public void clearGrowState() { state.GrowStates.Clear(); }
    public void startGrowAnimation() { state.Growing = true; }
    public void finishGrowAnimation() { state.Growing = false; }

    /// <summary>
    /// Shows the elements whose growth has begun by the time and hides those still to come.
    /// </summary>
    public void gotoGrowAnimation(long time)
    {
        foreach (var grow in state.GrowStates)
        {
            if (grow.Value.Begin <= time)
                state.Hidden.Remove(grow.Key);
            else
                state.Hidden.Add(grow.Key);
        }
    }
}

public static unsafe class ViewCoreModule
{
    /// <summary>
    /// Creates the native view that draws into the given window.
    /// </summary>
    public static IOSGViewCore* CreateInstance(IntPtr window)
    {
        var state = new OSGViewState();
        OSGViewState.ByWindow[window] = state;
        return NativeHandle.alloc<IOSGViewCore>(NativeHandle.handle(state));
    }
}

namespace osg
{
    public struct Vec4
    {
        public float r, g, b, a;

        public Vec4(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public class OSGTreeNode
    {
        public int Id;
        public string Name;
        public bool Visible;
        public readonly List<string> Guids = new List<string>();
        public readonly List<OSGTreeNode> Children = new List<OSGTreeNode>();
    }

    public unsafe struct IOSGStateController
    {
        IntPtr m_state;

        OSGViewState state => NativeHandle.get<OSGViewState>(m_state);

        public void coverColor(string colorId, Vec4 color, string[] guids) { state.Colors[colorId] = new KeyValuePair<Vec4, string[]>(color, guids); }

        /// <summary>
        /// Clears the colouring set under the id; a translucent one (alpha below 1) only when
        /// transparent is set.
        /// </summary>
        public void clearColor(string colorId, bool transparent)
        {
            if (state.Colors.TryGetValue(colorId, out var color) && (transparent || color.Key.a >= 1))
                state.Colors.Remove(colorId);
        }

        public void clearAllColor(bool transparent)
        {
            foreach (var colorId in state.Colors.Keys.ToList())
                clearColor(colorId, transparent);
        }

        public void highlight(string[] guids, bool select)
        {
            state.Highlighted.UnionWith(guids);
            if (select)
                state.Selected.AddRange(guids);
        }

        public void unhighlight()
        {
            state.Highlighted.Clear();
            state.Selected.Clear();
        }

        public void transparentCompEach() { state.Transparent.UnionWith(state.guids(OSGElementKind.Component)); }
        public void untransparentCompEach() { state.Transparent.Clear(); }
        public void setTransparency(float alpha) { state.Transparency = alpha; }
        public void revertTransparency() { state.Transparency = OSGViewState.DefaultTransparency; }
        public void show(string[] guids) { state.Hidden.ExceptWith(guids); }
        public void hide(string[] guids) { state.Hidden.UnionWith(guids); }
        public void showKind(OSGElementKind kind) { state.Hidden.ExceptWith(state.guids(kind)); }
        public void hideKind(OSGElementKind kind) { state.Hidden.UnionWith(state.guids(kind)); }
        public void hideSelect() { state.Hidden.UnionWith(state.Selected); }
        public void hideUnselect() { state.Hidden.UnionWith(state.guids(OSGElementKind.Component).Except(state.Selected)); }

        /// <summary>
        /// A tree of the elements of a kind, grouped level by level by the keys in order.
        /// </summary>
        public ulong createTree(OSGElementKind kind, OSGKeyType[] order)
        {
            ulong tree = ++state.LastTree;
            state.Trees[tree] = (kind, order);
            return tree;
        }

        public void destroyTree(ulong tree) { state.Trees.Remove(tree); }

        /// <summary>
        /// The tree's nodes as the loaded elements give them now; ids number the nodes depth
        /// first from the root (0), and the elements are the leaves.
        /// </summary>
        public OSGTreeNode getTree(ulong tree)
        {
            var view = state;
            var (kind, order) = view.Trees[tree];
            int next = 0;
            OSGTreeNode node(string name, List<OSGElement> elements, int depth)
            {
                var result = new OSGTreeNode { Id = next++, Name = name, Visible = elements.Any(element => !view.Hidden.Contains(element.GUID)) };
                result.Guids.AddRange(elements.Select(element => element.GUID));
                if (depth < order.Length)
                    result.Children.AddRange(elements.GroupBy(element => element.field(order[depth]) ?? "").Select(group => node(group.Key, group.ToList(), depth + 1)));
                else if (depth == order.Length)
                    result.Children.AddRange(elements.Select(element => node(element.Name, new List<OSGElement> { element }, depth + 1)));
                return result;
            }
            return node(null, view.elements(kind), 0);
        }

        public void showTreeItem(ulong tree, int id, bool show)
        {
            IEnumerable<OSGTreeNode> all(OSGTreeNode node) => new[] { node }.Concat(node.Children.SelectMany(all));
            var guids = all(getTree(tree)).First(node => node.Id == id).Guids.ToArray();
            if (show)
                this.show(guids);
            else
                hide(guids);
        }
    }
}

namespace osgGA
{
    public unsafe struct IOSGCameraRoaming
    {
        IntPtr m_state;

        OSGViewState state => NativeHandle.get<OSGViewState>(m_state);

        public IOSGOrbitRoaming* getOrbitRoaming() { return NativeHandle.alloc<IOSGOrbitRoaming>(m_state); }
        public IOSGPersonRoaming* getPersonRoaming() { return NativeHandle.alloc<IOSGPersonRoaming>(m_state); }

        /// <summary>
        /// Turns on manipulator 0 (orbit) or 1 (person); any other type fails.
        /// </summary>
        public bool activeManipulator(int type, bool home)
        {
            if (type != 0 && type != 1)
                return false;
            state.Manipulator = type;
            if (home)
                revertHomePosition();
            return true;
        }

        public void revertHomePosition() { state.Distance = OSGViewState.HomeDistance; }
        public void zoomIn() { state.Distance *= 0.8; }
        public void zoomOut() { state.Distance /= 0.8; }
        public string[] getSelectResult() { return state.Selected.ToArray(); }

        public OSGElement[] getSelectElements()
        {
            var view = state;
            return view.Selected.Select(guid => view.Data?.find(guid)).Where(element => element != null).ToArray();
        }

        public void locateSelectResult() { state.Located = state.Selected.ToArray(); }
        public void considerMultiplePick(bool consider) { state.MultiplePick = consider; }
        public void considerPickRelation(bool consider) { state.PickRelation = consider; }

        public void openMeasureFunction(int type)
        {
            state.MeasureType = type;
            state.Measuring = true;
        }

        public void closeMeasureFunction() { state.Measuring = false; }
        public void endMeasureProcess() { state.MeasuresEnded++; }
        public int getMeasureType() { return state.MeasureType; }
    }

    public unsafe struct IOSGOrbitRoaming
    {
        IntPtr m_state;

        OSGViewState state => NativeHandle.get<OSGViewState>(m_state);

        public void createCubeClipPlane() { state.ClipPlane = state.ClipPlaneShown = true; }
        public void destroyCubeClipPlane() { state.ClipPlane = state.ClipPlaneShown = false; }
        public void showCubeClipPlane(bool show) { state.ClipPlaneShown = show; }
        public void showCubeNavigator(bool show) { state.NavigatorShown = show; }
        public void setLeftMouseOperation(int operation) { state.LeftMouseOperation = operation; }

        /// <summary>
        /// Takes the navigator's seven face images; fails when one of them is empty.
        /// </summary>
        public bool createCubeNavigator(byte[][] images, string ext)
        {
            if (images.Any(image => image.Length == 0))
                return false;
            state.Navigator = images;
            state.NavigatorShown = true;
            return true;
        }
    }

    public unsafe struct IOSGPersonRoaming
    {
        IntPtr m_state;

        OSGViewState state => NativeHandle.get<OSGViewState>(m_state);

        public void setGravity(bool enable) { state.Gravity = enable; }
        public void setCollision(bool enable) { state.Collision = enable; }
        public void setThirdPerson(bool enable) { state.ThirdPerson = enable; }
        public void setMouseOperation(bool enable) { state.MouseOperation = enable; }
        public void unloadModel() { state.Avatar = null; }

        /// <summary>
        /// Takes the avatar's mesh and texture; fails when the mesh is empty.
        /// </summary>
        public bool loadModel(byte[] mesh, string meshExt, byte[] texture, string textureExt)
        {
            if (mesh.Length == 0)
                return false;
            state.Avatar = mesh;
            return true;
        }
    }
}
