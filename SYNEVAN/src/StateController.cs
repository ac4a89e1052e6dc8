/*
 * Connects the native state controller to WinForms TreeViews and forwards visibility, highlight,
 * colour and transparency commands. Each registered component TreeView is linked to a native tree
 * root id. There is at most one axis-grid TreeView, which has its own root. fillTree rebuilds a
 * view's nodes from the native tree, and the check passes mark every node as checked. Both set
 * m_updateData while they run, so isUpdateData lets check-event handlers tell these changes apart
 * from user clicks. Show and hide requests by tree item use the root registered for the given
 * view.
 */
using System;
using System.Runtime.InteropServices;
using osg;
using osgGA;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace SYNEVAN {
    public class StateController : IDisposable
    {
        protected unsafe IOSGStateController* m_osgStateController;
        /// <summary>
        /// Links each component TreeView to the native tree root built for it. Registering the same
        /// view again replaces its stored root.
        /// </summary>
        protected readonly Dictionary<TreeView, ulong> m_compTreeViews;
        protected TreeView m_axisTreeView;
        protected ulong m_axisRootNode;
        /// <summary>
        /// True only while fillTree or a check pass is running. Assigning TreeNode.Checked raises
        /// the TreeView's check events, and handlers can query this flag through isUpdateData.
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

        /// <summary>
        /// Refills every registered tree from the loaded elements.
        /// </summary>
        public void updateUITree() {
            // Every component tree is rebuilt, and then the axis tree if one is registered. Each
            // rebuild re-reads the native tree, so node visibility follows the current element
            // state.
            foreach (KeyValuePair<TreeView, ulong> item in m_compTreeViews)
            {
                fillTree(item.Key, item.Value);
            }
            if (m_axisTreeView != null)
            {
                fillTree(m_axisTreeView, m_axisRootNode);
            }
        }

        /// <summary>
        /// Fills the view with YZTreeNode items from the native tree, each checked when any of its
        /// elements is shown; isUpdateData is true meanwhile.
        /// </summary>
        protected unsafe void fillTree(TreeView treeWidget, ulong root) {
            // The flag is set before any node is created or checked. BeginUpdate and EndUpdate
            // keep the control from redrawing for each added node.
            m_updateData = true;
            treeWidget.BeginUpdate();
            treeWidget.CheckBoxes = true;
            treeWidget.Nodes.Clear();
            // The children of the native root become the top-level nodes, and the root itself is
            // not shown.
            addTreeNodes(treeWidget.Nodes, m_osgStateController->getTree(root).Children);
            treeWidget.EndUpdate();
            m_updateData = false;
        }

        protected void addTreeNodes(TreeNodeCollection nodes, List<OSGTreeNode> items) {
            foreach (OSGTreeNode item in items)
            {
                // Each node keeps the native item id in m_id, and the node's checked state mirrors
                // the item's visibility. The recursion copies the whole subtree depth-first in
                // native order.
                var node = new YZTreeNode { Text = item.Name, Checked = item.Visible, m_id = item.Id };
                nodes.Add(node);
                addTreeNodes(node.Nodes, item.Children);
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool createCompTree(List<MModelKeyType> treeOrder, TreeView treeWidget) {
            // Each MModelKeyType in the list is cast to OSGKeyType. The list order is passed on as
            // the order of keys used to build the component tree.
            ulong root = m_osgStateController->createTree(OSGElementKind.Component, treeOrder.Select(key => (OSGKeyType)key).ToArray());
            m_compTreeViews[treeWidget] = root;
            fillTree(treeWidget, root);
            return true;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool createAxisTree(TreeView treeWidget) {
            m_axisTreeView = treeWidget;
            // The axis tree has no grouping keys, so an empty key array is passed. A second call
            // replaces the stored axis view and root.
            m_axisRootNode = m_osgStateController->createTree(OSGElementKind.AxisGrid, new OSGKeyType[0]);
            fillTree(treeWidget, m_axisRootNode);
            return true;
        }

        public unsafe void destroyTree(TreeView treeWidget) {
            ulong root;
            // Component views are looked up first and the axis view second. A view registered as
            // neither returns without any native call and keeps its nodes.
            if (m_compTreeViews.TryGetValue(treeWidget, out root))
            {
                m_compTreeViews.Remove(treeWidget);
            }
            else if (treeWidget == m_axisTreeView)
            {
                root = m_axisRootNode;
                m_axisTreeView = null;
                m_axisRootNode = 0;
            }
            else
            {
                return;
            }
            // The native tree is destroyed before the view's nodes are cleared. By this point the
            // view is already unregistered.
            m_osgStateController->destroyTree(root);
            treeWidget.Nodes.Clear();
        }

        public unsafe void showTreeItem(int id, TreeView treeWidget) {
            m_osgStateController->showTreeItem(treeRoot(treeWidget), id, true);
        }

        public unsafe void hideTreeItem(int id, TreeView treeWidget) {
            m_osgStateController->showTreeItem(treeRoot(treeWidget), id, false);
        }

        protected ulong treeRoot(TreeView treeWidget) {
            // The axis view is checked first. Any other view must be a registered component view,
            // or the dictionary indexer throws KeyNotFoundException.
            return treeWidget == m_axisTreeView ? m_axisRootNode : m_compTreeViews[treeWidget];
        }

        public unsafe void coverColor(string colorid, ValueType color, List<string> Ids) {
            // The colour must be a boxed System.Drawing.Color, as EffectSetting.toVec4 requires.
            m_osgStateController->coverColor(colorid, EffectSetting.toVec4(color), Ids.ToArray());
        }

        public unsafe void clearColor([MarshalAs(UnmanagedType.U1)] bool transparent) {
            m_osgStateController->clearAllColor(transparent);
        }

        public unsafe void clearColor(string colorid, [MarshalAs(UnmanagedType.U1)] bool transparent) {
            m_osgStateController->clearColor(colorid, transparent);
        }

        // select true also makes the elements the selection that getSelectResult gives
        public unsafe void highlight(List<string> guids, [MarshalAs(UnmanagedType.U1)] bool select) {
            m_osgStateController->highlight(guids.ToArray(), select);
        }

        public unsafe void highlight(string guid, [MarshalAs(UnmanagedType.U1)] bool select) {
            m_osgStateController->highlight(new[] { guid }, select);
        }

        public unsafe void unhighlight() {
            m_osgStateController->unhighlight();
        }

        public unsafe void transparentCompEach() {
            m_osgStateController->transparentCompEach();
        }

        public unsafe void untransparentCompEach() {
            m_osgStateController->untransparentCompEach();
        }

        public unsafe void setTransparency(float alpha) {
            m_osgStateController->setTransparency(alpha);
        }

        public unsafe void revertTransparency() {
            m_osgStateController->revertTransparency();
        }

        // 显示全部构件并勾选构件树
        public void showAllComp() {
            // Shows the components in the engine first and then checks every node of every
            // component tree, so the trees match the visible state.
            showCompEach();
            checkedCompTree();
        }

        public void showAllAxis() {
            showAxisEach();
            checkedAxisTree();
        }

        public unsafe void hideSelect() {
            m_osgStateController->hideSelect();
        }

        public unsafe void hideUnselect() {
            m_osgStateController->hideUnselect();
        }

        public unsafe void showAssigned(List<string> Ids) {
            m_osgStateController->show(Ids.ToArray());
        }

        public unsafe void showAssigned(string id) {
            m_osgStateController->show(new[] { id });
        }

        public unsafe void hideAssigned(List<string> Ids) {
            m_osgStateController->hide(Ids.ToArray());
        }

        public unsafe void hideAssigned(string id) {
            m_osgStateController->hide(new[] { id });
        }

        public unsafe void showCompEach() {
            m_osgStateController->showKind(OSGElementKind.Component);
        }

        public unsafe void hideCompEach() {
            m_osgStateController->hideKind(OSGElementKind.Component);
        }

        public unsafe void showAxisEach() {
            m_osgStateController->showKind(OSGElementKind.AxisGrid);
        }

        public unsafe void hideAxisEach() {
            m_osgStateController->hideKind(OSGElementKind.AxisGrid);
        }

        public unsafe void hideRoomRoot() {
            m_osgStateController->hideKind(OSGElementKind.RoomSpace);
        }

        protected void checkedCompTree()
        {
            foreach (KeyValuePair<TreeView, ulong> item in m_compTreeViews)
            {
                // The flag is set and reset around each tree's pass. The foreach casts each node
                // to YZTreeNode, which holds for every node fillTree adds.
                m_updateData = true;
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
        /// Checks every descendant of the given node but not the node itself. Callers check the
        /// top-level node before calling.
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
                // Only the managed view-to-root map is cleared. The native trees and the axis
                // registration stay as they are.
                m_compTreeViews.Clear();
            }
        }
        public void Dispose() {
            Dispose(true); 
            GC.SuppressFinalize(this);
        }
    }
}
