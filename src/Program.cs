namespace contentStar
{
    public static class Program
    {
        /// <summary>
        /// Redraws the image of a project's root node from whether the project is in the build
        /// </summary>
        /// <param name="node">Root node, its Tag holds the project. Null when the project is not shown</param>
        public static void decipherNodeImage(contentTreeNode node)
        {
            if (node != null)
            {
                // Image 0 for a project in the build, 1 for one left out
                node.ImageIndex = ((Project)node.Tag).getIsInBuild() ? 0 : 1;
                node.SelectedImageIndex = node.ImageIndex;
            }
        }
    } // Program
}
