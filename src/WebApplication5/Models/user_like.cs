/*
 * Records one user's like of a post, keyed by username and post name.
 */
namespace WebApplication5.Models
{
    public partial class user_like
    {
        public string FK_username { get; set; }
        public string FK_postName { get; set; }
        public int usr_like_id { get; set; }
    }
}
