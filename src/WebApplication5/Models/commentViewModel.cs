/*
 * Bundles one post with its comments and their like and dislike rows, so one view can show them
 * together.
 */
using System.Collections.Generic;
using System.Web;

namespace WebApplication5.Models
{
    public class commentViewModel
    {
        public Post post { get; set; }
        public IList<Comment> comments { get; set;}
        public IList<comment_like> liked_comments { get; set;}
        public IList<comment_dislike> disliked_comments { get; set; }
        
    }
}
