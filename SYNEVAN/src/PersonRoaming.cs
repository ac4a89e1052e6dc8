/*
 * Wraps the native person manipulator's movement switches (gravity, collision, third person, mouse
 * control) and the loading and unloading of the person model. IBIMViewCameraCLR calls these only
 * in person mode and calls unloadModel when it leaves person mode for orbit mode.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using osg;
using osgGA;

namespace SYNEVAN {
    public class PersonRoaming : IDisposable
    {
        protected unsafe IOSGPersonRoaming* m_personRoaming;
        public unsafe PersonRoaming(IOSGPersonRoaming* roam)
        {
            m_personRoaming = roam;
        }

        public unsafe void setGravity([MarshalAs(UnmanagedType.U1)] bool b)
        {
            m_personRoaming->setGravity(b);
        }

        public unsafe void setCollision([MarshalAs(UnmanagedType.U1)] bool b)
        {
            m_personRoaming->setCollision(b);
        }

        public unsafe void setThirdPerson([MarshalAs(UnmanagedType.U1)] bool b)
        {
            m_personRoaming->setThirdPerson(b);
        }

        public unsafe void setMouseOperation([MarshalAs(UnmanagedType.U1)] bool b)
        {
            m_personRoaming->setMouseOperation(b);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool loadModel(MemoryStream meshData, string meshExt, MemoryStream textureData, string textureExt)
        {
            // Both streams are copied in full with ToArray, whatever their Position. The extension
            // strings tell the native loader the formats of the mesh and the texture data. Its
            // success flag is returned unchanged.
            return m_personRoaming->loadModel(meshData.ToArray(), meshExt, textureData.ToArray(), textureExt);
        }

        public unsafe void unloadModel()
        {
            // Called by IBIMViewCameraCLR.turnOnOrbitManipulator when the camera leaves person
            // mode.
            m_personRoaming->unloadModel();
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
