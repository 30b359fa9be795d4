/*
 * Plain holder for a file's name, path, text content and modified date.
 */
namespace Core.Models
{
    public class FileItem
    {
        public string FileName { get; set; }
        public string FilePath { get; set; }
        public string Content { get; set; }
        public string DateModified { get; set; }
    }
}
