using System.Windows.Forms;

namespace contentStar
{
    /// <summary>
    /// A node of the content tree, with the full path of the file or folder it shows
    /// </summary>
    public class contentTreeNode : TreeNode
    {
        public string FullFilePath { get; set; }
    }
}
