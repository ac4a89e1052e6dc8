/*
 * Plain record types carry element, parameter-group and storey data out of the model, and three
 * facades expose model loading and querying. IBIMDataCLR builds one ModelData and hands it to both
 * a load facade and a query facade, so both act on the same data. IBIMDataLoadCLR forwards open
 * and close requests to the model loader and, after each success, refreshes ModelData's data UI
 * and then every attached view. IBIMDataQueryCLR forwards each lookup or search to the element
 * querier, whose list queries append to the caller's list and return a bool.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace SYNEVAN
{
	/// <summary>
	/// One named parameter group: m_paragroup holds the group name and m_parameter maps parameter
	/// names to their string values.
	/// </summary>
	public class sEntityParameter
	{
		public string m_paragroup;
		public Dictionary<string, string> m_parameter;
		public sEntityParameter()
		{
			m_parameter = new Dictionary<string, string>();
		}
	};

	/// <summary>
	/// Attributes of one element as copied by the querier; m_allparameter starts empty and is
	/// filled only when a query asks for parameters.
	/// </summary>
	public class sEntityAttribute
	{
		public string m_name;
		public string m_floor;
		public string m_domain;
		public string m_category;
		public string m_ID;
		public string m_GUID;
		public string m_project;
		public List<sEntityParameter> m_allparameter;
		public sEntityAttribute()
		{
			m_allparameter = new List<sEntityParameter>();
		}
	};

	/// <summary>
	/// Storey record with name, elevation, height, GUID and project; unlike sEntityAttribute it has
	/// no parameter groups.
	/// </summary>
	public class sStoreyAttribute
	{
		public string m_name;
		public double m_elevation;
		public double m_height;
		public string m_GUID;
		public string m_project;
	};

	public class IBIMDataCLR : IDisposable
	{
		/// <summary>
		/// ModelData is created first because both facades take it in their constructors and keep
		/// that same instance.
		/// </summary>
		public IBIMDataCLR()
		{
			m_modelData = new ModelData();
			m_dataQuery = new IBIMDataQueryCLR(m_modelData);
			m_dataLoad = new IBIMDataLoadCLR(m_modelData);
		}

		public IBIMDataLoadCLR dataLoad()
		{
			return m_dataLoad;
		}

		public IBIMDataQueryCLR dataQuery()
		{
			return m_dataQuery;
		}

		public ModelData getModelData()
		{
			return m_modelData;
		}

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected ModelData m_modelData;

		protected IBIMDataLoadCLR m_dataLoad;

		protected IBIMDataQueryCLR m_dataQuery;
	};

	public class IBIMDataLoadCLR : IDisposable
	{
		public IBIMDataLoadCLR(ModelData data)
		{
			m_modelData = data;
		}

		private void Cleanup()
		{
		}

		/// <summary>
		/// On a failed open this returns false at once and refreshes nothing; on success it
		/// refreshes ModelData's data UI, then every attached view's UI tree, before returning
		/// true.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool openModel(List<string> files, [MarshalAs(UnmanagedType.U1)] bool loadGraph)
		{
			if (!m_modelData.modelLoader().openModels(files, loadGraph))
			{
				return false;
			}
			m_modelData.updateDataUI();
			m_modelData.updateViewsUI();
			return true;
		}

		/// <summary>
		/// Single-file form; the loader wraps the path in a one-element array, so it reaches the
		/// core through the same call as the list form.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool openModel(string file, [MarshalAs(UnmanagedType.U1)] bool loadGraph)
		{
			if (!m_modelData.modelLoader().openModel(file, loadGraph))
			{
				return false;
			}
			m_modelData.updateDataUI();
			m_modelData.updateViewsUI();
			return true;
		}

		/// <summary>
		/// Closing refreshes the UI only when the loader reports success, the same as opening.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool closeModel(string file)
		{
			if (!m_modelData.modelLoader().closeModel(file))
			{
				return false;
			}
			m_modelData.updateDataUI();
			m_modelData.updateViewsUI();
			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool closeModels(List<string> files)
		{
			if (!m_modelData.modelLoader().closeModels(files))
			{
				return false;
			}
			m_modelData.updateDataUI();
			m_modelData.updateViewsUI();
			return true;
		}

		/// <summary>
		/// The loader reports no result here, so both refreshes always run.
		/// </summary>
		public void closeAllModel()
		{
			m_modelData.modelLoader().closeAllModel();
			m_modelData.updateDataUI();
			m_modelData.updateViewsUI();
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

		protected ModelData m_modelData;
	};

	/// <summary>
	/// Each query forwards to the element querier, which ModelData creates on its first use.
	/// </summary>
	public class IBIMDataQueryCLR : IDisposable
	{
		public IBIMDataQueryCLR(ModelData data)
		{
			m_modelData = data;
		}

		private void Cleanup()
		{
		}

		/// <summary>
		/// Fills the caller's att in place; returns false when no element has that GUID, in which
		/// case att is left untouched.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool getElementParameter(string guid, sEntityAttribute att, [MarshalAs(UnmanagedType.U1)] bool needParam)
		{
			return m_modelData.elementQuerier().getElementParameter(guid, att, needParam);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool isElementExist(string guid)
		{
			return m_modelData.elementQuerier().isElementExist(guid);
		}

		/// <summary>
		/// Members of the model group with that GUID are appended to atts; false is returned both
		/// when the group is unknown and when it has no members.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool getModelGroupRelParameter(string guid, List<sEntityAttribute> atts, [MarshalAs(UnmanagedType.U1)] bool needParam)
		{
			return m_modelData.elementQuerier().getModelGroupRelParameter(guid, atts, needParam);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool getAssemblyRelParameter(string guid, List<sEntityAttribute> atts, [MarshalAs(UnmanagedType.U1)] bool needParam)
		{
			return m_modelData.elementQuerier().getAssemblyRelParameter(guid, atts, needParam);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool getTemplateRelParameter(string guid, List<sEntityAttribute> atts, [MarshalAs(UnmanagedType.U1)] bool needParam)
		{
			return m_modelData.elementQuerier().getAssemblyRelParameter(guid, atts, needParam);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool getParameterGroupName(List<string> names)
		{
			return m_modelData.elementQuerier().getParameterGroupName(names);
		}

		/// <summary>
		/// The obscure and accurate pairs differ only in the accurate flag the querier passes on;
		/// both append found GUIDs to the caller's list and return false when nothing is found.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool obscureComponentSearch(string key, MSearchKeyType type, List<string> compIDs)
		{
			return m_modelData.elementQuerier().obscureComponentSearch(key, type, compIDs);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool obscureModelGroupSearch(string key, MSearchKeyType type, List<string> groupIDs)
		{
			return m_modelData.elementQuerier().obscureModelGroupSearch(key, type, groupIDs);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool accurateComponentSearch(string key, MSearchKeyType type, List<string> compIDs)
		{
			return m_modelData.elementQuerier().accurateComponentSearch(key, type, compIDs);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool accurateModelGroupSearch(string key, MSearchKeyType type, List<string> groupIDs)
		{
			return m_modelData.elementQuerier().accurateModelGroupSearch(key, type, groupIDs);
		}

		/// <summary>
		/// considerGroup drops components that belong to a model group; the result list is appended
		/// to, not cleared, so any earlier contents stay in it.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool getAllComponentParameter(List<sEntityAttribute> result, [MarshalAs(UnmanagedType.U1)] bool needParam, [MarshalAs(UnmanagedType.U1)] bool considerGroup)
		{
			return m_modelData.elementQuerier().getAllComponentParameter(result, needParam, considerGroup);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool getAllModelGroupParameter(List<sEntityAttribute> result, [MarshalAs(UnmanagedType.U1)] bool needParam)
		{
			return m_modelData.elementQuerier().getAllModelGroupParameter(result, needParam);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool getAllAssemblyParameter(List<sEntityAttribute> result, [MarshalAs(UnmanagedType.U1)] bool needParam)
		{
			return m_modelData.elementQuerier().getAllAssemblyParameter(result, needParam);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool getAllAxisGridParameter(List<sEntityAttribute> result, [MarshalAs(UnmanagedType.U1)] bool needParam)
		{
			return m_modelData.elementQuerier().getAllAxisGridParameter(result, needParam);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool getAllRoomSpaceParameter(List<sEntityAttribute> result, [MarshalAs(UnmanagedType.U1)] bool needParam)
		{
			return m_modelData.elementQuerier().getAllRoomSpaceParameter(result, needParam);
		}

		/// <summary>
		/// Storeys come back as sStoreyAttribute records, which carry no parameter groups, so there
		/// is no needParam here.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool getAllStoreyParameter(List<sStoreyAttribute> results)
		{
			return m_modelData.elementQuerier().getAllStoreyParameter(results);
		}

		/// <summary>
		/// Cleanup runs only for an explicit Dispose call, not when disposing is false.
		/// </summary>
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

		protected ModelData m_modelData;
	};
}
