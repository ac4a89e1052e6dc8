using System;
using System.IO;
using System.Windows.Forms;
using osgGA;

namespace SYNEVAN
{
	// 渲染项：创建渲染窗口、底层视图及各功能封装
	public partial class ModelView
	{
		public unsafe ModelView()
		{
			m_viewMPanel = new Panel();
			m_viewCore = ViewCoreModule.CreateInstance(m_viewMPanel.Handle);
			m_effectSetting = new EffectSetting(m_viewCore);
			m_stateController = new StateController(m_viewCore->getStateController());
			IOSGCameraRoaming* cameraRoaming = m_viewCore->getCameraRoaming();
			m_cameraRoaming = new CameraRoaming(cameraRoaming);
			m_growAnimation = new GrowAnimation(m_viewCore);
			m_viewMeasure = new ViewMeasure(cameraRoaming->getOrbitRoaming(), cameraRoaming->getPersonRoaming(), cameraRoaming);
		}

		/// <summary>
		/// Leaves the data bound before, attaches to the new data so that its loads refresh this
		/// view, and fills the trees from it.
		/// </summary>
		public unsafe void bindData(ModelData data)
		{
			if (m_modelData != null)
			{
				m_modelData.detachView(this);
			}
			m_modelData = data;
			m_modelData.attachView(this);
			m_viewCore->bindDataCore(data.getDataCore());
			updateUIData();
		}

		// Called by ModelData.clearViews while it walks its view list, so the list is left alone.
		public unsafe void unbindData()
		{
			m_viewCore->unbindDataCore();
			m_modelData = null;
		}

		public unsafe MemoryStream saveViewState()
		{
			return new MemoryStream(m_viewCore->saveViewState());
		}

		public unsafe void loadViewState(MemoryStream ms)
		{
			m_viewCore->loadViewState(ms.ToArray());
		}

		public unsafe void screenShot()
		{
			m_viewCore->screenShot();
		}

		public unsafe void renderOneFrame()
		{
			m_viewCore->renderOneFrame();
		}

		private void Cleanup()
		{
			if (m_modelData != null)
			{
				m_modelData.detachView(this);
			}
			unbindData();
			m_stateController.Dispose();
			m_viewMPanel.Dispose();
		}
	}
}
