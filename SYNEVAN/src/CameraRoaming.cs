/*
 * Wraps a native camera-roaming object so managed callers can switch the active manipulator, zoom,
 * go back to the home position and read the current pick selection. The constructor asks the
 * native object for its orbit and person sub-manipulators once and wraps each in a managed object.
 * orbitRoaming() and personRoaming() hand out those same two wrappers on every call. Higher layers
 * such as IBIMViewCameraCLR reach both roaming modes through this class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using osg;
using osgGA;

namespace SYNEVAN {
    public class CameraRoaming : IDisposable
    {
        /// <summary>
        /// Native camera-roaming object. Every call in this class goes through it, and the class
        /// never releases it.
        /// </summary>
        protected unsafe IOSGCameraRoaming* m_osgCameraRoaming;
        protected OrbitRoaming m_orbitRoaming;
        protected PersonRoaming m_personRoaming;

        /// <summary>
        /// The sub-manipulator pointers are fetched here, only once. Later calls to orbitRoaming()
        /// and personRoaming() keep returning these wrappers and do not ask the native side again.
        /// </summary>
        public unsafe CameraRoaming(IOSGCameraRoaming* roam)
        {
            m_osgCameraRoaming = roam;
            m_orbitRoaming = new OrbitRoaming(roam->getOrbitRoaming());
            m_personRoaming = new PersonRoaming(roam->getPersonRoaming());
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool activeManipulator(MCameraRoamType type, [MarshalAs(UnmanagedType.U1)] bool home)
        {
            // The managed enum value is passed on as the native manipulator code without any
            // translation. The native call decides success, and this method returns its result
            // unchanged.
            return m_osgCameraRoaming->activeManipulator((int)type, home);
        }

        public unsafe void revertHomePosition()
        {
            m_osgCameraRoaming->revertHomePosition();
        }

        public unsafe void zoomIn()
        {
            m_osgCameraRoaming->zoomIn();
        }

        public unsafe void zoomOut()
        {
            m_osgCameraRoaming->zoomOut();
        }

        /// <summary>
        /// Appends the GUIDs of the selected elements; true when anything is selected.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool getSelectResult(List<string> guids)
        {
            // Results are added after anything already in the caller's list, and the list is never
            // cleared first. The return value depends only on this call's array, so a list that
            // was already filled can still get false back.
            string[] selected = m_osgCameraRoaming->getSelectResult();
            guids.AddRange(selected);
            return selected.Length > 0;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool getSelectParameter(List<sEntityAttribute> param, [MarshalAs(UnmanagedType.U1)] bool fisrtOne, [MarshalAs(UnmanagedType.U1)] bool needParam)
        {
            OSGElement[] selected = m_osgCameraRoaming->getSelectElements();
            // Take(1) keeps at most the first selected element, so an empty selection stays empty
            // either way. Filling the list and the returned flag are left entirely to
            // ElementQuerier.fillAttributes.
            return ElementQuerier.fillAttributes(fisrtOne ? selected.Take(1) : selected, param, needParam);
        }

        public unsafe void locateSelectResult()
        {
            m_osgCameraRoaming->locateSelectResult();
        }

        public unsafe void considerMultiplePick([MarshalAs(UnmanagedType.U1)] bool consider)
        {
            m_osgCameraRoaming->considerMultiplePick(consider);
        }

        public unsafe void considerPickRelation([MarshalAs(UnmanagedType.U1)] bool consider)
        {
            m_osgCameraRoaming->considerPickRelation(consider);
        }

        /// <summary>
        /// 获取轨迹球漫游器
        /// </summary>
        /// <returns></returns>
        public OrbitRoaming orbitRoaming()
        {
            // The wrapper built in the constructor is returned, not a new object.
            return m_orbitRoaming;
        }
        /// <summary>
        /// 获取人员漫游器
        /// </summary>
        /// <returns></returns>
        public PersonRoaming personRoaming()
        {
            return m_personRoaming;
        }

        #region Dispose
        ///  <summary>
        ///  Clean up any resources being used.
        ///  </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
            // Both regions are empty, so disposing releases nothing and the native pointer stays
            // as it is.
            if (disposing) {
                #region Dispose all managed resources.
                #endregion
                #region Dispose all unmanaged
                #endregion
            }
        }
        public void Dispose() { 
            Dispose(true); 
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
