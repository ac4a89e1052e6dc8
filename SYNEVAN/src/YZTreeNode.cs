/*
 * Tree node with an integer id used to show or hide items.
 */
using System.Windows.Forms;

namespace SYNEVAN
{
    public class YZTreeNode : TreeNode
    {
        public int m_id;
    }
}
