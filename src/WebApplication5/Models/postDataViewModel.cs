/*
 * Mirrors the Post fields except time. It adds a user navigation property and an uploaded file in
 * uploadImage, which carries the image sent with a new post.
 */
namespace WebApplication5.Models
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.Web;
    using System.Web.Mvc;

    /// <summary>
    /// Used for viewing and adding posts
    /// </summary>
    public class postDataViewModel
    {
        public Nullable<int> comments { get; set; }
        public string caption { get; set; }
        public string postName { get; set; }
        public string FK_username { get; set; }
        public int postId { get; set; }
        public Nullable<int> points { get; set; }
        public virtual user user { get; set; }
        public HttpPostedFileBase uploadImage { get; set; }
    }
}
