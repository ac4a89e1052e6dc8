/*
 * Acts as a front end over a ModelView for its camera features. It remembers which roaming mode is
 * active in m_cameraType: 1 after orbit is activated, 2 after person. Every orbit-only or
 * person-only operation checks this value and does nothing, or returns false, in the wrong mode.
 * Switching mode resets the view state through the state controller by removing highlights and
 * transparency, setting pick options and hiding room space. Switching from person to orbit also
 * unloads the person model.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.IO;
using osg;
using osgGA;
using System.Runtime.CompilerServices;

namespace SYNEVAN
{
    public class IBIMViewCameraCLR : IDisposable
    {
        ModelView m_modelView;
        /// <summary>
        /// Starts at 0, which blocks every mode-gated method. It becomes 1 only in
        /// turnOnOrbitManipulator and 2 only in turnOnPersonManipulator.
        /// </summary>
        int m_cameraType;    //相机漫游类型
        public IBIMViewCameraCLR(ModelView view)
        {
            this.m_modelView = view;
        }
        /// <summary>
        /// 激活轨迹球漫游器
        /// </summary>
        /// <param name="home">漫游器是否回归home位置</param>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool activeOrbitCamera([MarshalAs(UnmanagedType.U1)]bool home)
        {
            // If the native activation fails, m_cameraType and the view state stay as they were,
            // so the previous mode's gating still applies.
            if (!m_modelView.cameraRoaming().activeManipulator(MCameraRoamType.MRoam_DotOrbit, home))
                return false;
            
            turnOnOrbitManipulator();
            return true;
        }
        /// <summary>
        /// 激活cube裁剪模式
        /// </summary>
        public void activeCubeClipPlane()
        {
            // Runs only in orbit mode (1). The cube clip plane lives on the orbit manipulator, so
            // in any other mode the call is silently ignored.
            if (m_cameraType != 1)
                return;
            m_modelView.cameraRoaming().orbitRoaming().createCubeClipPlane();
        }
        /// <summary>
        /// 关闭cube裁剪模式
        /// </summary>
        public void closeCubeClipPlane()
        {
            if (m_cameraType != 1)
                return;
            m_modelView.cameraRoaming().orbitRoaming().destroyCubeClipPlane();
        }
        /// <summary>
        /// 显示cube裁剪平面
        /// </summary>
        /// <param name="show">true-显示，false-隐藏</param>
        public void showCubeClipPlane([MarshalAs(UnmanagedType.U1)]bool show)
        {
            if (m_cameraType != 1)
                return;
            m_modelView.cameraRoaming().orbitRoaming().showCubeClipPlane(show);
        }
        /// <summary>
        /// 显示cube导航器
        /// </summary>
        public void showCubeNavigator([MarshalAs(UnmanagedType.U1)]bool show)
        {
            if (m_cameraType != 1)
                return;
            m_modelView.cameraRoaming().orbitRoaming().showCubeNavigator(show);
        }
        /// <summary>
        /// 激活人员漫游器
        /// </summary>
        /// <param name="home">漫游器是否回归home位置</param>
        /// <returns>创建人类成功还是失败</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool activePersonCamera([MarshalAs(UnmanagedType.U1)]bool home)
        {
            // Person mode is recorded and the view reset only after the native switch reports
            // success.
            if (!m_modelView.cameraRoaming().activeManipulator(MCameraRoamType.MRoam_Person, home))
                return false;
            
            turnOnPersonManipulator();
            return true;
        }
        /// <summary>
        /// 漫游器归位到home位置
        /// </summary>
        public void revertHomePosition()
        {
            m_modelView.cameraRoaming().revertHomePosition();
        }
        /// <summary>
        /// 漫游器放大
        /// </summary>
        public void zoomIn()
        {
            m_modelView.cameraRoaming().zoomIn();
        }
        /// <summary>
        /// 漫游放缩小
        /// </summary>
        public void zoomOut()
        {
            m_modelView.cameraRoaming().zoomOut();
        }

        /// <summary>
        /// 获取当前选中构件
        /// </summary>
        /// <param name="guids">获取到已选中构件guid列表</param>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool getSelectResult(List<string> guids)
        {
            // Results are appended to the caller's list; see CameraRoaming.getSelectResult.
            return m_modelView.cameraRoaming().getSelectResult(guids);
        }
        /// <summary>
        /// 获取当前构件参数信息( fisrtOne置为true时，函数除查询属性参数之外，还是进行已选构件选择，即取出已选构件第一个构件（主构件）)
        /// </summary>
        /// <param name="fisrtOne">是否只取出已选构件的第一个构件的参数（用于一次选中多个构件的情况）</param>
        /// <param name="needParam">构件参数取回</param>
        /// <param name="param">构件参数</param>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool getSelectParameter(List<sEntityAttribute> param, [MarshalAs(UnmanagedType.U1)]bool fisrtOne, [MarshalAs(UnmanagedType.U1)]bool needParam)
        {
            return m_modelView.cameraRoaming().getSelectParameter(param, fisrtOne, needParam);
        }
        /// <summary>
        /// 使用重力
        /// </summary>
        public void enableGravity([MarshalAs(UnmanagedType.U1)]bool b)
        {
            // Runs only in person mode (2), like the other person settings below. Before a person
            // camera has been activated the call has no effect.
            if (m_cameraType != 2)
                return;
            m_modelView.cameraRoaming().personRoaming().setGravity(b);
        }
        /// <summary>
        /// 使用碰撞
        /// </summary>
        public void enableConllision([MarshalAs(UnmanagedType.U1)]bool b)
        {
            if (m_cameraType != 2)
                return;
            m_modelView.cameraRoaming().personRoaming().setCollision(b);
        }
        /// <summary>
        /// 使用第3人称
        /// </summary>
        public void enableThirdPerson([MarshalAs(UnmanagedType.U1)]bool b)
        {
            if (m_cameraType != 2)
                return;
            m_modelView.cameraRoaming().personRoaming().setThirdPerson(b);
        }
        /// <summary>
        /// 使用鼠标操作
        /// </summary>
        public void enableMouseOperation([MarshalAs(UnmanagedType.U1)]bool b)
        {
            if (m_cameraType != 2)
                return;
            m_modelView.cameraRoaming().personRoaming().setMouseOperation(b);
        }

        public void turnOnOrbitManipulator()
        {
            // The previous mode must be checked before m_cameraType is overwritten on the next
            // line. Otherwise a switch from person mode would never unload the person model.
            if (m_cameraType == 2)//原来为人员漫游
                m_modelView.cameraRoaming().personRoaming().unloadModel();  //自动卸载掉人形模型

            // This is set before the reset steps, so orbit-gated calls are allowed from here on.
            m_cameraType = 1;

            //重置视图
            m_modelView.stateController().unhighlight();          //1、取消所有构件选中
            m_modelView.stateController().untransparentCompEach();//2、取消所有构件透明
            m_modelView.cameraRoaming().considerMultiplePick(true);     //3、设置为轨迹球能多选构件
            m_modelView.cameraRoaming().considerPickRelation(true);     //4、设置为支持相关选择
            m_modelView.stateController().hideRoomRoot();               //5、隐藏空间根节点
        }
        public void turnOnPersonManipulator()
        {
            // This does not tear down orbit-only items such as the cube clip plane or the
            // navigator. It only stops the gated orbit methods from reaching them.
            m_cameraType = 2;

            //重置视图
            m_modelView.stateController().unhighlight();          //1、取消所有构件选中
            m_modelView.stateController().untransparentCompEach();//2、取消所有构件透明
            m_modelView.cameraRoaming().considerMultiplePick(false);     //3、设置为人物漫游器不能多选构件
            m_modelView.cameraRoaming().considerPickRelation(true);     //4、设置为支持相关选择
            m_modelView.stateController().hideRoomRoot();               //5、隐藏空间根节点
        }

        /// <summary>
        /// 创建6个面的cube轨迹球(绕中心点旋转)
        /// </summary>
        /// <param name="front">正面图片</param>
        /// <param name="back">反面图片</param>
        /// <param name="top">顶面图片</param>
        /// <param name="down">底面图片</param>
        /// <param name="left">左面图片</param>
        /// <param name="right">右面图片</param>
        /// <param name="plate">背后装饰面图片</param>
        /// <param name="ext">图片格式</param>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool createCubeNavigator(MemoryStream front,
                                        MemoryStream back,
                                        MemoryStream top,
                                        MemoryStream down,
                                        MemoryStream left,
                                        MemoryStream right,
                                        MemoryStream plate,
                                        string ext)
        {
            // Returns false outside orbit mode without touching the streams. In orbit mode the
            // native result is passed back unchanged.
            if (m_cameraType != 1)
                return false;
            return m_modelView.cameraRoaming().orbitRoaming().createCubeNavigator(front, back, top, down, left, right, plate, ext);
        }

        /// <summary>
        /// 载入人形模型
        /// </summary>
        /// <param name="meshData">人形模型数据(*.obj)</param>
        /// <param name="meshExt">人形模型类型</param>
        /// <param name="textureData">人形模型贴图数据</param>
        /// <param name="textureExt">人形模型贴图类型</param>
        /// <returns>返回是否成功</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool loadModel(MemoryStream meshData, 
                              string meshExt,
                              MemoryStream textureData, 
                              string textureExt)
        {
            // Returns false outside person mode. The model is unloaded again automatically when
            // the camera switches to orbit.
            if (m_cameraType != 2)
                return false;
            return m_modelView.cameraRoaming().personRoaming().loadModel(meshData, meshExt, textureData, textureExt);
        }
        public void setLeftMouseOperation(MSLeftMouseOperation op)
        {
            // Runs only in orbit mode. The enum is handed on to OrbitRoaming, which casts it to
            // int.
            if (m_cameraType != 1) return;
            m_modelView.cameraRoaming().orbitRoaming().setLeftMouseOperation(op);
        }

        #region Dispose
        ///  <summary>
        ///  Clean up any resources being used.
        ///  </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Both regions are empty. The ModelView reference is not released or disposed here.
            if (disposing)
            {
                #region Dispose all managed resources.
                #endregion
                #region Dispose all unmanaged
                #endregion
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
