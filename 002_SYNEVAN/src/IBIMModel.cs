using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace SYNEVAN
{
	// 统一定义类
	public partial class ModelData : IDisposable
	{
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
		/// Created on first call and reused afterwards; it and the element querier both work on the
		/// data core pointer taken in the constructor.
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
		/// Null is ignored. Adding the same view twice keeps two entries, so it is refreshed twice
		/// per update and needs two detachView calls.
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
			// Views are unbound before the list is emptied. The for header calls unbindData on
			// each Current after MoveNext; the list must not change during the loop, since its
			// enumerator throws if it does.
			for (var enumerator = m_views.GetEnumerator(); enumerator.MoveNext(); enumerator.Current.unbindData()) ;
			m_views.Clear();
		}

		// 更新其他非视图数据
		public void updateDataUI()
		{

		}

		// 更新视图数据
		// 更新图形显示数据
		public void updateViewsUI()
		{
			// Same enumerator pattern: every attached view refreshes its tree through
			// updateUIData, in attach order.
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

		protected unsafe IOSGDataCore* m_dataCore;

		protected readonly List<ModelView> m_views;

		protected ModelLoader m_modelLoader;

		protected ElementQuerier m_elementQuerier;
	}

	// 模型加载工具
	public class ModelLoader : IDisposable
	{
		public unsafe ModelLoader(IOSGDataCore* core)
		{
			m_osgDataCore = core;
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
