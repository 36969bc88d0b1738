namespace contentStar
{
    /// <summary>
    /// A project's own set of file filters
    /// </summary>
    public class FileFilters
    {
    }
}
