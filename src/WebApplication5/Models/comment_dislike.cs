/*
 * Records one user's dislike of one comment, linked through FK_commentId and Comment.
 */
namespace WebApplication5.Models
{
    public partial class comment_dislike
    {
        public int Id { get; set; }
        public string FK_username { get; set; }
        public int FK_commentId { get; set; }
    
        public virtual Comment Comment { get; set; }
    }
}
