/*
 * Entity pairing an integer code with a username in FK_username.
 */
namespace WebApplication5.Models
{
    public partial class Code
    {
        public int Id { get; set; }
        public string FK_username { get; set; }
        public int cd { get; set; }
    }
}
