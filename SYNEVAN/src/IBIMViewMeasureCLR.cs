/*
 * Exposes the ModelView's measuring tool to callers, using the managed MSMeasureType enum.
 * Opening, closing and ending a measurement forward straight to ViewMeasure. getMeasureType turns
 * ViewMeasure's raw integer code back into the enum. The methods are virtual, so subclasses can
 * change the behaviour.
 */
using System;
using System.Runtime.InteropServices;
using osg;
using osgGA;

namespace SYNEVAN
{
    public class IBIMViewMeasureCLR : IDisposable
    {
        protected ModelView m_modelView;
        /// <summary>
        /// constructor
        /// </summary>
        public IBIMViewMeasureCLR(ModelView view)
        {
            this.m_modelView = view;
        }
        /// <summary>
        /// 打开测量功能
        /// </summary>
        /// <param name="type"></param>
        public virtual void openMeasureFunction(MSMeasureType type)
        {
            // ViewMeasure casts the enum to an int for the native side.
            m_modelView.viewMeasure().openMeasureFunction(type);
        }
        /// <summary>
        /// 关闭量测功能
        /// </summary>
        public virtual void closeMeasureFunction()
        {
            m_modelView.viewMeasure().closeMeasureFunction();
        }
        /// <summary>
        /// 结束测量
        /// </summary>
        public virtual void endMeasureProcess()
        {
            m_modelView.viewMeasure().endMeasureProcess();
        }
        /// <summary>
        /// 查询量测类型
        /// </summary>
        /// <returns></returns>
        public virtual MSMeasureType getMeasureType()
        {
            // Native codes map as follows: -1 to MAngle, 0 and 1 to MCoordinate, 2 to
            // MYComponentWatch, 3 to MYPathWatch, 4 to MYRoamWatch, 5 to MYPickLine and 6 to
            // MZone. Each comparison queries the native measure type again. For example, a code of
            // 4 costs six native calls before MYRoamWatch is returned.
            if (-1 == m_modelView.viewMeasure().getMeasureType())
                return MSMeasureType.MAngle;
            else if (1 == m_modelView.viewMeasure().getMeasureType())
                return MSMeasureType.MCoordinate;
            else if (0 == m_modelView.viewMeasure().getMeasureType())
                return MSMeasureType.MCoordinate;
            else if (2 == m_modelView.viewMeasure().getMeasureType())
                return MSMeasureType.MYComponentWatch;
            else if (3 == m_modelView.viewMeasure().getMeasureType())
                return MSMeasureType.MYPathWatch;
            else if (4 == m_modelView.viewMeasure().getMeasureType())
                return MSMeasureType.MYRoamWatch;
            else if (5 == m_modelView.viewMeasure().getMeasureType())
                return MSMeasureType.MYPickLine;
            else if (6 == m_modelView.viewMeasure().getMeasureType())
                return MSMeasureType.MZone;
            // Any code outside -1..6 falls through and comes back as MAngle.
            return MSMeasureType.MAngle;
        }

        #region Dispose
        ///  <summary>
        ///  Clean up any resources being used.
        ///  </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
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
