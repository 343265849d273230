/*
 * Post entity keyed by postId, with owner username, caption, name, and optional comment count,
 * points and time.
 */
namespace WebApplication5.Models
{
    using System;
    
    public partial class Post
    {
        public Nullable<int> comments { get; set; }
        public string caption { get; set; }
        public string postName { get; set; }
        public string FK_username { get; set; }
        public int postId { get; set; }
        public Nullable<int> points { get; set; }
        public Nullable<System.DateTime> time { get; set; }
    }
}
