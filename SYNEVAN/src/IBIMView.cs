/*
 * IBIMViewCLR owns one ModelView and five facade objects that all share it, each forwarding calls
 * for one area: settings, control, camera, growth animation and measuring. The facades shown reach
 * the view's EffectSetting, StateController, CameraRoaming and GrowAnimation through ModelView's
 * accessors. IBIMViewControlCLR also keeps a WinForms tree's check boxes consistent: a check
 * change shows or hides the matching item, then pushes the state down to every descendant and up
 * through the ancestors, using a field to skip the check events its own updates can raise. The
 * growth facade hides every component before an animation starts and shows them again when it
 * finishes.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace SYNEVAN
{
	// C#管理接口类
	public class IBIMViewCLR : IDisposable
	{
		/// <summary>
		/// ModelView is built first because every facade keeps a reference to it.
		/// </summary>
		public IBIMViewCLR()
		{
			m_modelView = new ModelView();
			m_viewSetting = new IBIMViewSettingCLR(m_modelView);
			m_viewControl = new IBIMViewControlCLR(m_modelView);
			m_viewCamera = new IBIMViewCameraCLR(m_modelView);
			m_viewGrowth = new IBIMViewGrowthCLR(m_modelView);
			m_viewMeasure = new IBIMViewMeasureCLR(m_modelView);
		}

		public IBIMViewCameraCLR viewCamera()
		{
			return m_viewCamera;
		}

		public IBIMViewControlCLR viewControl()
		{
			return m_viewControl;
		}

		public IBIMViewSettingCLR viewSetting()
		{
			return m_viewSetting;
		}

		public IBIMViewGrowthCLR viewGrowth()
		{
			return m_viewGrowth;
		}

		public IBIMViewMeasureCLR viewMeasure()
		{
			return m_viewMeasure;
		}

		/// <summary>
		/// Keeps the reference even when null; only a non-null argument binds the ModelView to that
		/// object's ModelData.
		/// </summary>
		public void bindData(IBIMDataCLR bimdata)
		{
			m_bimData = bimdata;
			if (bimdata != null)
			{
				m_modelView.bindData(bimdata.getModelData());
			}
		}

		public Panel getRenderPanel()
		{
			return m_modelView.getRenderPanel();
		}

		public System.IO.MemoryStream saveViewState()
		{
			return m_modelView.saveViewState();
		}

		public void loadViewState(System.IO.MemoryStream ms)
		{
			m_modelView.loadViewState(ms);
		}

		public void screenShot()
		{
			m_modelView.screenShot();
		}

		// 手动触发更新
		public void renderOneFrame()
		{
			m_modelView.renderOneFrame();
		}
		
		/// <summary>
		/// Facades are disposed first and the shared ModelView they reference last.
		/// </summary>
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				m_viewSetting.Dispose();
				m_viewControl.Dispose();
				m_viewCamera.Dispose();
				m_viewGrowth.Dispose();
				m_viewMeasure.Dispose();
				m_modelView.Dispose();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		private ModelView m_modelView;

		private IBIMDataCLR m_bimData;

		private IBIMViewCameraCLR m_viewCamera;

		private IBIMViewSettingCLR m_viewSetting;

		private IBIMViewControlCLR m_viewControl;

		private IBIMViewGrowthCLR m_viewGrowth;

		private IBIMViewMeasureCLR m_viewMeasure;
	}

	// 渲染项定义
	public partial class ModelView : IDisposable
	{
		public Panel getRenderPanel()
		{
			return m_viewMPanel;
		}

		// 更新视图数据
		public void updateUIData()
		{
			// Refreshes the state controller's UI tree; ModelData.updateViewsUI reaches every
			// attached view through this method.
			m_stateController.updateUITree();
		}

		public EffectSetting effectSetting()
		{
			return m_effectSetting;
		}

		public StateController stateController()
		{
			return m_stateController;
		}

		public CameraRoaming cameraRoaming()
		{
			return m_cameraRoaming;
		}
		 
		public GrowAnimation growAnimation()
		{
			return m_growAnimation;
		}

		public ViewMeasure viewMeasure()
		{
			return m_viewMeasure;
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

		// 视图数据
		protected unsafe IOSGViewCore* m_viewCore;

		// model数据
		protected ModelData m_modelData;

		// 外部容器
		protected Panel m_viewMPanel;

		// 基础数据视图定制（控制层使用也视为增加新功能主题数据还来方便）
		protected EffectSetting m_effectSetting;
	
		// 控制器
		protected StateController m_stateController;

		// Camera功能定制
		protected CameraRoaming m_cameraRoaming;

		//生长动画
		protected GrowAnimation m_growAnimation;

		//测量功能
		protected ViewMeasure m_viewMeasure;
	}

	// view设定
	public class IBIMViewSettingCLR : IDisposable
	{
		public IBIMViewSettingCLR(ModelView view)
		{
			m_modelView = view;
		}

		private void Cleanup()
		{
		}

		public void lightOnOrOff([MarshalAs(UnmanagedType.U1)] bool Flag)
		{
			if (Flag)
			{
				m_modelView.effectSetting().turnOnLight();
			}
			else
			{
				m_modelView.effectSetting().turnOffLight();
			}
		}

		/// <summary>
		/// The color arrives boxed as ValueType and is forwarded unchanged, so its concrete type is
		/// whatever EffectSetting accepts.
		/// </summary>
		public void setBackgroundColor(ValueType color)
		{
			m_modelView.effectSetting().setBackgroundColor(color);
		}

		public ValueType getBackgroundColor()
		{
			return m_modelView.effectSetting().getBackgroundColor();
		}

		public void revertBackgroundColor()
		{
			m_modelView.effectSetting().revertBackgroundColor();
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

		private ModelView m_modelView;
	}

	// 着色完成
	// 构件、辅助面等构造画树
	// 选择、搜索控制
	public class IBIMViewControlCLR : IDisposable
	{
		public IBIMViewControlCLR(ModelView view)
		{
			m_modelView = view;
		}

		private void Cleanup()
		{
		}

		// 着色接口
		public void coverColor(string colorid, ValueType color, List<string> Ids)
		{
			// Ids are colored under the key colorid; clearColor(string) passes that same key back
			// to the state controller.
			m_modelView.stateController().coverColor(colorid, color, Ids);
		}

		public void clearColor([MarshalAs(UnmanagedType.U1)] bool transparent)
		{
			m_modelView.stateController().clearColor(transparent);
		}

		public void clearColor(string colorid)
		{
			m_modelView.stateController().clearColor(colorid, true);
		}

		// 选择接口
		public void highlight(List<string> guids, [MarshalAs(UnmanagedType.U1)] bool transparentOther, [MarshalAs(UnmanagedType.U1)] bool locate)
		{
			// Any previous highlight and per-component transparency are cleared first, so state
			// from the previous call does not carry over.
			m_modelView.stateController().unhighlight();
			m_modelView.stateController().untransparentCompEach();
			if (transparentOther)
			{
				// Transparency is applied to all components before the new highlight is set.
				m_modelView.stateController().transparentCompEach();
			}
			m_modelView.stateController().highlight(guids, true);
			if (locate)
			{
				// The camera moves to the selection only after it has been highlighted.
				m_modelView.cameraRoaming().locateSelectResult();
			}
		}

		/// <summary>
		/// Same sequence as the list form, for a single GUID.
		/// </summary>
		public void highlight(string guid, [MarshalAs(UnmanagedType.U1)] bool transparentOther, [MarshalAs(UnmanagedType.U1)] bool locate)
		{
			m_modelView.stateController().unhighlight();
			m_modelView.stateController().untransparentCompEach();
			if (transparentOther)
			{
				m_modelView.stateController().transparentCompEach();
			}
			m_modelView.stateController().highlight(guid, true);
			if (locate)
			{
				m_modelView.cameraRoaming().locateSelectResult();
			}
		}

		public void unHighlight()
		{
			m_modelView.stateController().unhighlight();
		}

		public void unTransparent()
		{
			m_modelView.stateController().untransparentCompEach();
		}

		public void transparent()
		{
			m_modelView.stateController().transparentCompEach();
		}

		public void setTransparency(float alpha)
		{
			m_modelView.stateController().setTransparency(alpha);
		}

		public void revertTransparency()
		{
			m_modelView.stateController().revertTransparency();
		}

		// show
		public void show([MarshalAs(UnmanagedType.U1)] bool comp, [MarshalAs(UnmanagedType.U1)] bool axis)
		{
			// The two flags are independent; both false does nothing.
			if (comp)
			{
				m_modelView.stateController().showAllComp();
			}
			if (axis)
			{
				m_modelView.stateController().showAllAxis();
			}
		}

		// hide
		public void hideSelect()
		{
			m_modelView.stateController().hideSelect();
		}

		public void hideUnselect([MarshalAs(UnmanagedType.U1)] bool axis, [MarshalAs(UnmanagedType.U1)] bool room)
		{
			m_modelView.stateController().hideUnselect();
		}

		/// <summary>
		/// The show flag turns this into its opposite: true shows the listed ids, false hides them.
		/// </summary>
		public void hideAssigned(List<string> Ids, [MarshalAs(UnmanagedType.U1)] bool show)
		{
			if (show)
			{
				m_modelView.stateController().showAssigned(Ids);
			}
			else
			{
				m_modelView.stateController().hideAssigned(Ids);
			}
		}

		public void hideAssigned(string id, [MarshalAs(UnmanagedType.U1)] bool show)
		{
			if (show)
			{
				m_modelView.stateController().showAssigned(id);
			}
			else
			{
				m_modelView.stateController().hideAssigned(id);
			}
		}

		/// <summary>
		/// show picks the direction and comp and axis pick which sets it applies to; with comp and
		/// axis both false nothing happens.
		/// </summary>
		public void showHideEach([MarshalAs(UnmanagedType.U1)] bool show, [MarshalAs(UnmanagedType.U1)] bool comp, [MarshalAs(UnmanagedType.U1)] bool axis)
		{
			if (show)
			{
				if (comp)
				{
					m_modelView.stateController().showCompEach();
				}
				if (axis)
				{
					m_modelView.stateController().showAxisEach();
				}
			}
			else
			{
				if (comp)
				{
					m_modelView.stateController().hideCompEach();
				}
				if (axis)
				{
					m_modelView.stateController().hideAxisEach();
				}
			}
		}

		// 创建树
		[return: MarshalAs(UnmanagedType.U1)]
		public bool createCompTree(List<MModelKeyType> treeOrder, TreeView treeWidget)
		{
			return m_modelView.stateController().createCompTree(treeOrder, treeWidget);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool createAxisTree(TreeView treeWidget)
		{
			return m_modelView.stateController().createAxisTree(treeWidget);
		}

		// 销毁树
		public void destroyTree(TreeView treeWidget)
		{
			m_modelView.stateController().destroyTree(treeWidget);
		}

		// checked事件同步
		public void syncParentCheckState(TreeNode item, [MarshalAs(UnmanagedType.U1)] bool isChecked)
		{
			// Walks upward: a checked child always checks its parent; an unchecked child unchecks
			// the parent only when no sibling is still checked, then the same rule is applied to
			// the parent.
			TreeNode parent = item.Parent;
			if (null != parent)
			{
				if (isChecked)
				{
					parent.Checked = true;
				}
				else
				{
					int uncheckedCount = 0;
					foreach (TreeNode child in parent.Nodes)
					{
						if (!child.Checked)
						{
							uncheckedCount++;
						}
					}
					// Example: three children with one now unchecked gives a count of 1, not 3, so
					// the parent stays checked.
					if (uncheckedCount == parent.Nodes.Count)
					{
						parent.Checked = false;
					}
					else
					{
						parent.Checked = true;
					}
				}
				// Recursion stops at a root node, whose Parent is null.
				syncParentCheckState(parent, parent.Checked);
			}
		}

		public void syncChildrenCheckState(TreeNode item, [MarshalAs(UnmanagedType.U1)] bool isChecked)
		{
			// Sets every descendant, depth first, to the same state.
			foreach (TreeNode treeNode in item.Nodes)
			{
				treeNode.Checked = isChecked;
				syncChildrenCheckState(treeNode, isChecked);
			}
		}

		// treeview checkbox变化
		public void controlTreeChanged(TreeViewEventArgs e)
		{
			// Nothing happens while the state controller reports a data update in progress.
			if (!m_modelView.stateController().isUpdateData())
			{
				// The first node to arrive is recorded; check events raised by the Checked
				// assignments below name other nodes and fail the equality test, so they are
				// skipped.
				if (null == m_currentItem)
				{
					m_currentItem = e.Node;
				}
				if (m_currentItem == e.Node)
				{
					bool isChecked = e.Node.Checked;
					// The cast requires every node in the tree to be a YZTreeNode; its m_id
					// selects the item to show or hide.
					YZTreeNode yztreeNode = (YZTreeNode)e.Node;
					TreeView treeView = yztreeNode.TreeView;
					if (isChecked)
					{
						m_modelView.stateController().showTreeItem(yztreeNode.m_id, treeView);
					}
					else
					{
						m_modelView.stateController().hideTreeItem(yztreeNode.m_id, treeView);
					}
					syncParentCheckState(e.Node, isChecked);
					syncChildrenCheckState(e.Node, isChecked);
					// Cleared at the end so the next user change is accepted.
					m_currentItem = null;
				}
			}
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

		private ModelView m_modelView;

		/// <summary>
		/// Node whose check change is being handled; null when none is.
		/// </summary>
		private TreeNode m_currentItem;
	}

	// 生长动画
	public class IBIMViewGrowthCLR : IDisposable
	{
		public IBIMViewGrowthCLR(ModelView view)
		{
			m_modelView = view;
		}

		private void Cleanup()
		{
		}

		/// <summary>
		/// The list and single-GUID forms pass the same growth type and time span to GrowAnimation.
		/// </summary>
		public void setGrowState(List<string> guids, QGrowthType type, DateTime begin, DateTime end)
		{
			m_modelView.growAnimation().setGrowState(guids, type, begin, end);
		}

		public void setGrowState(string guid, QGrowthType type, DateTime begin, DateTime end)
		{
			m_modelView.growAnimation().setGrowState(guid, type, begin, end);
		}

		public void clearGrowState()
		{
			m_modelView.growAnimation().clearGrowState();
		}

		public void startGrowAnimation()
		{
			// Every component is hidden before the animation starts, and finishGrowAnimation shows
			// them all again, so the two calls work as a pair.
			m_modelView.stateController().hideCompEach();
			m_modelView.growAnimation().startGrowAnimation();
		}

		public void gotoGrowAnimation(DateTime time)
		{
			m_modelView.growAnimation().gotoGrowAnimation(time);
		}

		public void finishGrowAnimation()
		{
			m_modelView.stateController().showCompEach();
			m_modelView.growAnimation().finishGrowAnimation();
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

		private ModelView m_modelView;
	}
}
