/*
 * Holds one album's fields as auto-properties; strings start null, while CreateTime and the int
 * flag IsDelete start at 0.
 */
namespace SyreBex.Model.SqlTable.Gallery
{
    public class Album
    {
        public string AlbumId { get; set; }
        public string AlbumName { get; set; }
        public long CreateTime { get; set; }
        public string Lpath { get; set; }
        public string AlbumType { get; set; }
        public string Operation { get; set; }
        public int IsDelete { get; set; }
        public string Expand { get; set; }
    }
}
