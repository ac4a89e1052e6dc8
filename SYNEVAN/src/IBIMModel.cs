/*
 * ModelData ties a native data core to the views that display it: it takes the core pointer from
 * DataCoreModule.GetInstance(), creates a ModelLoader and an ElementQuerier on first request, and
 * keeps a list of attached views to refresh. ModelLoader turns file paths into arrays and passes
 * them to the core's open and close calls. ElementQuerier asks the core for elements by GUID, kind
 * or search key and converts each OSGElement into an sEntityAttribute or sStoreyAttribute. Its
 * list queries append to the caller's list and report true only when they added at least one
 * entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace SYNEVAN
{
	// 统一定义类
	public partial class ModelData : IDisposable
	{
		/// <summary>
		/// Loader and querier start null and are built lazily from m_dataCore, so the core pointer
		/// must be set here before either accessor is called.
		/// </summary>
		public unsafe ModelData()
		{
			m_views = new List<ModelView>();
			m_modelLoader = null;
			m_elementQuerier = null;
			m_dataCore = DataCoreModule.GetInstance();
		}

		public unsafe IOSGDataCore* getDataCore()
		{
			return m_dataCore;
		}

		/// <summary>
		/// Creates the loader on the first call and returns that same instance afterwards, bound to
		/// m_dataCore.
		/// </summary>
		public unsafe ModelLoader modelLoader()
		{
			if (null == m_modelLoader)
			{
			    m_modelLoader = new ModelLoader(m_dataCore);
			}
			return m_modelLoader;
		}

		public unsafe ElementQuerier elementQuerier()
		{
			if (null == m_elementQuerier)
			{
                m_elementQuerier = new ElementQuerier(m_dataCore);
			}
			return m_elementQuerier;
		}

		/// <summary>
		/// Null is ignored; duplicates are not checked, so a view attached twice is refreshed twice
		/// and needs two detach calls, since List.Remove drops only the first match.
		/// </summary>
		public void attachView(ModelView view)
		{
			if (view != null)
			{
				m_views.Add(view);
			}
		}

		public void detachView(ModelView view)
		{
			if (view != null)
			{
				m_views.Remove(view);
			}
		}

		public void clearViews()
		{
			// unbindData runs in the loop's iteration clause, after each successful MoveNext, so
			// every attached view is unbound before the list is emptied.
			for (var enumerator = m_views.GetEnumerator(); enumerator.MoveNext(); enumerator.Current.unbindData()) ;
			m_views.Clear();
		}

		/// <summary>
		/// Disposing ModelData unbinds and forgets its views but does not dispose them.
		/// </summary>
		private void Cleanup()
		{
			clearViews();
		}

		// 更新其他非视图数据
		public void updateDataUI()
		{

		}

		// 更新视图数据
		// 更新图形显示数据
		public void updateViewsUI()
		{
			// Same loop shape as clearViews: each attached view has updateUIData called, in attach
			// order.
			for (var enumerator = m_views.GetEnumerator(); enumerator.MoveNext(); enumerator.Current.updateUIData()) ;
		}

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				Cleanup();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Pointer from the data core module; the loader and querier receive this same pointer, so
		/// all three address one core.
		/// </summary>
		protected unsafe IOSGDataCore* m_dataCore;

		protected readonly List<ModelView> m_views;

		protected ModelLoader m_modelLoader;

		protected ElementQuerier m_elementQuerier;
	}

	// 模型加载工具
	public class ModelLoader : IDisposable
	{
		/// <summary>
		/// Keeps the pointer as given; every call below dereferences it, so it must not be null.
		/// </summary>
		public unsafe ModelLoader(IOSGDataCore* core)
		{
			m_osgDataCore = core;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool openModels(List<string> files, [MarshalAs(UnmanagedType.U1)] bool loadGraph)
		{
			// The list is copied to an array for the core call; an empty list passes an empty
			// array.
			return m_osgDataCore->openModels(files.ToArray(), loadGraph);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool openModel(string file, [MarshalAs(UnmanagedType.U1)] bool loadGraph)
		{
			return m_osgDataCore->openModels(new[] { file }, loadGraph);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool closeModel(string file)
		{
			return m_osgDataCore->closeModels(new[] { file });
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool closeModels(List<string> files)
		{
			return m_osgDataCore->closeModels(files.ToArray());
		}

		public unsafe void closeAllModel()
		{
			m_osgDataCore->closeAllModel();
		}

		private void Cleanup()
		{
		}

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				Cleanup();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		// 数据
		protected unsafe IOSGDataCore* m_osgDataCore;

	}

	public class ElementQuerier : IDisposable
	{
		public unsafe ElementQuerier(IOSGDataCore* core)
		{
			m_osgDataCore = core;
		}

		// 底层记录转为属性
		internal static sEntityAttribute fillAttribute(OSGElement element, sEntityAttribute att, bool needParam)
		{
			// Writes into the given att and returns it; scalar fields are overwritten, while
			// parameter groups are appended, so reusing one att with needParam adds a second copy
			// of each group.
			att.m_name = element.Name;
			att.m_floor = element.Floor;
			att.m_domain = element.Domain;
			att.m_category = element.Category;
			att.m_ID = element.ID;
			att.m_GUID = element.GUID;
			att.m_project = element.Project;
			if (needParam)
			{
				foreach (var group in element.Parameters)
				{
					// Each group's values go into a new Dictionary, so later edits to the
					// attribute do not touch the element's own collection.
					att.m_allparameter.Add(new sEntityParameter { m_paragroup = group.Key, m_parameter = new Dictionary<string, string>(group.Value) });
				}
			}
			return att;
		}

		/// <summary>
		/// Appends what was found to the caller's list; true when anything was.
		/// </summary>
		static bool append<T>(List<T> results, IEnumerable<T> found)
		{
			// Example: results holding 3 items and found yielding 2 gives 5 > 3, so true; found
			// yielding nothing leaves 3 and gives false, even though the call itself worked.
			int count = results.Count;
			results.AddRange(found);
			return results.Count > count;
		}

		internal static bool fillAttributes(IEnumerable<OSGElement> elements, List<sEntityAttribute> atts, bool needParam)
		{
			// Each element gets a fresh sEntityAttribute; the Select is lazy and runs inside
			// AddRange.
			return append(atts, elements.Select(element => fillAttribute(element, new sEntityAttribute(), needParam)));
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool getElementParameter(string guid, sEntityAttribute att, [MarshalAs(UnmanagedType.U1)] bool needParam)
		{
			// A null element means no match; att is then left as it was.
			OSGElement element = m_osgDataCore->findElement(guid);
			if (null == element)
			{
				return false;
			}
			fillAttribute(element, att, needParam);
			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool isElementExist(string guid)
		{
			return null != m_osgDataCore->findElement(guid);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool getModelGroupRelParameter(string guid, List<sEntityAttribute> atts, [MarshalAs(UnmanagedType.U1)] bool needParam)
		{
			// Members are looked up by kind plus the group's GUID; assemblies below use the same
			// core call with OSGElementKind.Assembly.
			return fillAttributes(m_osgDataCore->getMembers(OSGElementKind.ModelGroup, guid), atts, needParam);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool getAssemblyRelParameter(string guid, List<sEntityAttribute> atts, [MarshalAs(UnmanagedType.U1)] bool needParam)
		{
			return fillAttributes(m_osgDataCore->getMembers(OSGElementKind.Assembly, guid), atts, needParam);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool getParameterGroupName(List<string> names)
		{
			return append(names, m_osgDataCore->getParameterGroupNames());
		}

		// 模糊搜索（包含关键字）与精确搜索（整词相同），结果为GUID
		unsafe bool search(OSGElementKind kind, string key, MSearchKeyType type, bool accurate, List<string> ids)
		{
			// The enum cast keeps the numeric value, so MSearchKeyType and OSGKeyType members must
			// match value for value.
			return append(ids, m_osgDataCore->search(kind, (OSGKeyType)type, key, accurate));
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool obscureComponentSearch(string key, MSearchKeyType type, List<string> compIDs)
		{
			return search(OSGElementKind.Component, key, type, false, compIDs);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool obscureModelGroupSearch(string key, MSearchKeyType type, List<string> groupIDs)
		{
			return search(OSGElementKind.ModelGroup, key, type, false, groupIDs);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool accurateComponentSearch(string key, MSearchKeyType type, List<string> compIDs)
		{
			return search(OSGElementKind.Component, key, type, true, compIDs);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool accurateModelGroupSearch(string key, MSearchKeyType type, List<string> groupIDs)
		{
			return search(OSGElementKind.ModelGroup, key, type, true, groupIDs);
		}

		/// <summary>
		/// With considerGroup, components that belong to a model group are left out: they are
		/// reached through their group.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool getAllComponentParameter(List<sEntityAttribute> result, [MarshalAs(UnmanagedType.U1)] bool needParam, [MarshalAs(UnmanagedType.U1)] bool considerGroup)
		{
			// With considerGroup false the filter passes every component; with true a component
			// whose Group is null or empty is kept, and one whose Group is, say, "G1" is skipped.
			return fillAttributes(m_osgDataCore->getElements(OSGElementKind.Component).Where(element => !considerGroup || string.IsNullOrEmpty(element.Group)), result, needParam);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool getAllModelGroupParameter(List<sEntityAttribute> result, [MarshalAs(UnmanagedType.U1)] bool needParam)
		{
			return fillAttributes(m_osgDataCore->getElements(OSGElementKind.ModelGroup), result, needParam);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool getAllAssemblyParameter(List<sEntityAttribute> result, [MarshalAs(UnmanagedType.U1)] bool needParam)
		{
			return fillAttributes(m_osgDataCore->getElements(OSGElementKind.Assembly), result, needParam);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool getAllAxisGridParameter(List<sEntityAttribute> result, [MarshalAs(UnmanagedType.U1)] bool needParam)
		{
			return fillAttributes(m_osgDataCore->getElements(OSGElementKind.AxisGrid), result, needParam);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool getAllRoomSpaceParameter(List<sEntityAttribute> result, [MarshalAs(UnmanagedType.U1)] bool needParam)
		{
			return fillAttributes(m_osgDataCore->getElements(OSGElementKind.RoomSpace), result, needParam);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool getAllStoreyParameter(List<sStoreyAttribute> results)
		{
			// Storeys copy only name, elevation, height, GUID and project; floor, domain and
			// parameters have no place in sStoreyAttribute.
			return append(results, m_osgDataCore->getElements(OSGElementKind.Storey).Select(element => new sStoreyAttribute { m_name = element.Name, m_elevation = element.Elevation, m_height = element.Height, m_GUID = element.GUID, m_project = element.Project }));
		}

		private void Cleanup()
		{
		}

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				Cleanup();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		// 数据
		protected unsafe IOSGDataCore* m_osgDataCore;

	}
}
