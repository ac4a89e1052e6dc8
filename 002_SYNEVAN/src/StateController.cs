using System;
using System.Runtime.InteropServices;
using osg;
using osgGA;
using System.Collections.Generic;
using System.Windows.Forms;

namespace SYNEVAN {
    public class StateController : IDisposable
    {
        protected unsafe IOSGStateController* m_osgStateController;
        /// <summary>
        /// Maps each registered component tree view to a ulong value; Dispose clears this map but
        /// does not dispose the views.
        /// </summary>
        protected readonly Dictionary<TreeView, ulong> m_compTreeViews;
        protected TreeView m_axisTreeView;
        protected ulong m_axisRootNode;
        /// <summary>
        /// True only while a checking pass runs; isUpdateData reports it, so changes made by these
        /// passes can be told apart from other check changes.
        /// </summary>
        protected bool m_updateData;
        public unsafe StateController(IOSGStateController* core) {
            m_osgStateController = core;
            m_compTreeViews = new Dictionary<TreeView, ulong>();
            m_axisTreeView = null;
            m_axisRootNode = 0;
            m_updateData = false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool isUpdateData() {
            return m_updateData;
        }

        protected void checkedCompTree()
        {
            foreach (KeyValuePair<TreeView, ulong> item in m_compTreeViews)
            {
                m_updateData = true;
                // Every node is cast to YZTreeNode, so a plain TreeNode in a registered view
                // throws InvalidCastException.
                foreach (YZTreeNode node in item.Key.Nodes)
                {
                    node.Checked = true;
                    checkedTree(node);
                }
                m_updateData = false;
            }
        }
        protected void checkedAxisTree()
        {
            if (m_axisTreeView != null)
            {
                m_updateData = true;
                foreach (YZTreeNode item in m_axisTreeView.Nodes)
                {
                    item.Checked = true;
                    checkedTree(item);
                }
                m_updateData = false;
            }
        }
        /// <summary>
        /// Checks every descendant recursively; stack depth follows tree depth, and each Checked
        /// change raises the TreeView's check events.
        /// </summary>
        protected void checkedTree(YZTreeNode item)
        {
            foreach (YZTreeNode node in item.Nodes)
            {
                node.Checked = true;
                checkedTree(node);
            }
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                m_compTreeViews.Clear();
            }
        }
        public void Dispose() {
            Dispose(true); 
            GC.SuppressFinalize(this);
        }
    }
}
