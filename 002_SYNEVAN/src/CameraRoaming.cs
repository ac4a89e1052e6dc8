using System;
using System.Runtime.InteropServices;
using osg;
using osgGA;

namespace SYNEVAN {
    /// <summary>
    /// Holds the native camera roaming pointer and the two manipulator wrappers; IBIMViewCameraCLR
    /// reaches orbit and person features only through the accessors below.
    /// </summary>
    public class CameraRoaming : IDisposable
    {
        protected unsafe IOSGCameraRoaming* m_osgCameraRoaming;
        protected OrbitRoaming m_orbitRoaming;
        protected PersonRoaming m_personRoaming;

        /// <summary>
        /// 获取轨迹球漫游器
        /// </summary>
        /// <returns></returns>
        public OrbitRoaming orbitRoaming()
        {
            // Returns the stored wrapper itself, so all callers share one instance.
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
