/*
 * Form model for the account settings page. saveChanges treats a null fname, lname, email,
 * password or username as unchanged, takes a new picture from imageBrowse, and deletes the current
 * one when hid_del equals "delete". The constructor starts the three collections as empty sets, so
 * they are never null.
 */
namespace WebApplication5.Models
{
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.Web;
    using System.Web.Mvc;
    
    public partial class userDataViewModel
    {
        public userDataViewModel()
        {
            this.Posts = new HashSet<Post>();
            this.user_like = new HashSet<user_like>();
            this.Comments = new HashSet<Comment>();
        }

        public string fname { get; set; }
        public string lname { get; set; }
        public string email { get; set; }
        public string password { get; set; }
        public string username { get; set; }
        public string picture { get; set; }
    
        public virtual ICollection<Post> Posts { get; set; }
        public virtual ICollection<user_like> user_like { get; set; }
        public virtual ICollection<Comment> Comments { get; set; }
        public HttpPostedFileBase imageBrowse { get; set; }
        public string hid_del { get; set; }
    }
}
