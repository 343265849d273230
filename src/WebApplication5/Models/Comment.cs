/*
 * Comment entity that holds its author and post as strings, with optional points and time, and the
 * like and dislike rows as navigation collections.
 */
namespace WebApplication5.Models
{
    using System;
    using System.Collections.Generic;
    
    public partial class Comment
    {
        /// <summary>
        /// Starts both collections as empty sets, so a new comment never has null collections.
        /// </summary>
        public Comment()
        {
            this.comment_dislike = new HashSet<comment_dislike>();
            this.comment_like = new HashSet<comment_like>();
        }
    
        public int Id { get; set; }
        public string FK_username { get; set; }
        public string FK_postName { get; set; }
        public Nullable<int> points { get; set; }
        public string comment_Text { get; set; }
        public Nullable<System.DateTime> date_time { get; set; }
        public string user_picture { get; set; }
    
        public virtual ICollection<comment_dislike> comment_dislike { get; set; }
        public virtual ICollection<comment_like> comment_like { get; set; }
    }
}
