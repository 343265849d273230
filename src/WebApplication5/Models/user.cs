/*
 * Stored account row; saveChanges writes a changed password hashed and looks users up by username.
 */
namespace WebApplication5.Models
{
    public partial class user
    {
        public string fname { get; set; }
        public string lname { get; set; }
        public string email { get; set; }
        public string password { get; set; }
        public string username { get; set; }
        public string picture { get; set; }
        public int id { get; set; }
    }
}
