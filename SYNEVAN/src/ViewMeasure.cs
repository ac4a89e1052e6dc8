/*
 * Forwards measure commands to the native camera-roaming object. Every measure call in this class
 * goes through m_cameraRoaming, while the orbit and person pointers are only stored.
 * getMeasureType returns the raw native code, and IBIMViewMeasureCLR maps it back to
 * MSMeasureType.
 */
using System;
using System.Runtime.InteropServices;
using osg;
using osgGA;

namespace SYNEVAN {
    public class ViewMeasure : IDisposable
    {
        protected unsafe IOSGOrbitRoaming* m_orbitRoaming;
        protected unsafe IOSGPersonRoaming* m_personRoaming;
        protected unsafe IOSGCameraRoaming* m_cameraRoaming;

        public unsafe ViewMeasure(IOSGOrbitRoaming* orbit, IOSGPersonRoaming* person, IOSGCameraRoaming* camera)
        {
            m_orbitRoaming = orbit;
            m_personRoaming = person;
            m_cameraRoaming = camera;
        }

        // The managed type's value is the native measure code.
        public unsafe void openMeasureFunction(MSMeasureType type)
        {
            m_cameraRoaming->openMeasureFunction((int)type);
        }

        public unsafe void closeMeasureFunction()
        {
            m_cameraRoaming->closeMeasureFunction();
        }

        public unsafe void endMeasureProcess()
        {
            m_cameraRoaming->endMeasureProcess();
        }

        public unsafe int getMeasureType()
        {
            // Returns the raw integer, which IBIMViewMeasureCLR turns into an enum value (-1..6
            // known, anything else MAngle).
            return m_cameraRoaming->getMeasureType();
        }
        #region Dispose
        ///  <summary>
        ///  Clean up any resources being used.
        ///  </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
            // Both regions are empty, and none of the three native pointers is released.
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
