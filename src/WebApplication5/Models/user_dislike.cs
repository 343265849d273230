/*
 * Records one user's dislike of a post, keyed by username and post name.
 */
namespace WebApplication5.Models
{
    public partial class user_dislike
    {
        public int Id { get; set; }
        public string FK_username { get; set; }
        public string FK_postName { get; set; }
    }
}
