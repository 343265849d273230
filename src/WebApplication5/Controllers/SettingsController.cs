/*
 * Lets a logged-in user view and edit their own account, using the username in Session["USER"] as
 * the key for every lookup. account shows the stored user. saveChanges applies a posted form to
 * that user: it replaces or removes the profile picture file under /images/dp/, copies non-null
 * changed fields and hashes a new password. On a username change it rewrites the username held by
 * rows in seven other tables through changeUsername, then writes everything with one SaveChanges.
 * The session keys "USER", "AVATAR" and "FULL NAME" are kept in step with the saved record.
 */
using System.Data.Entity;
using System.Linq;
using System;
using System.Web;
using System.Web.Mvc;
using WebApplication5.Models;
using System.IO;
using System.Web.Helpers;

namespace WebApplication5.Controllers
{
    public class SettingsController : Controller
    {
        /// <summary>
        /// One context per controller instance, shared by every method here, so the user loaded in
        /// saveChanges and again in deletePicture is the same tracked entity and both edits go
        /// through one change tracker.
        /// </summary>
        private userModelEntities db = new userModelEntities();

        /// <summary>
        /// With no "USER" in session this redirects to Index on Default1; otherwise Single throws
        /// if no user, or more than one, has that username.
        /// </summary>
        public ActionResult account()
        {
            if (Session["USER"] != null)
            {
                var temp = Session["USER"].ToString();
                var user = db.users.Where(c => c.username.Equals(temp)).Select(c => c).Single();
                return View(user);
            }
            return RedirectToAction("Index", "Default1");
        }

        /// <summary>
        /// Needs a valid anti-forgery token and reads Session["USER"] with no null check, so it
        /// expects a logged-in session.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult saveChanges(WebApplication5.Models.userDataViewModel new_Model)
        {
            var temp = Session["USER"].ToString();
            var user = db.users.Where(c => c.username.Equals(temp)).Select(c => c).Single();//select user based on username from session
            // Keeps the old picture's site-relative path before an upload overwrites user.picture,
            // so the old file can still be found and deleted.
            string picture_path = null;
            if (user.picture != null)
            {
                picture_path = user.picture.ToString();//create picture path (server)
            }
            //upload user:
            if (new_Model.imageBrowse != null)//if image == not null
            {
                string filename = Path.GetFileNameWithoutExtension(new_Model.imageBrowse.FileName);//get file name
                string extension = Path.GetExtension(new_Model.imageBrowse.FileName);//get extension
                // The extension is lower-cased before the lookup, so ".PNG" passes if ".png" is
                // listed; an unlisted extension returns 400 with a message and nothing is saved.
                if (!Default1Controller.imageExtensions.Contains(extension.ToLower()))
                {
                    Response.StatusCode = 400;
                    return Content("A profile picture must be an image file.");
                }
                // Example: user "ann" uploading "cat.png" gets a name starting "anncat", then
                // digits from the current time, then ".png", so repeated uploads get different
                // file names.
                filename = Session["USER"] + filename + DateTime.Now.ToString("yymmssfff") + extension;
                user.picture = "/images/dp/" + filename;//store the picture path in DB
                Session["AVATAR"] = user.picture;
                // The old file leaves the disk at once, but the database only changes at the final
                // SaveChanges.
                if (picture_path != null) { //if user has a previous profile pic
                    var dp_path = Path.Combine(Server.MapPath("~") + picture_path);//delete previous photo
                    if (System.IO.File.Exists(dp_path))
                    {
                        System.IO.File.Delete(dp_path);
                    }
                }
                filename = Path.Combine(Server.MapPath("/images/dp/") + filename);//create path
                new_Model.imageBrowse.SaveAs(filename);//upload image to server
                
            }

            //upload user : delete
            if (new_Model.hid_del == "delete")
            {
                // picture_path still holds the path read before any upload in this request.
                var dp_path = Path.Combine(Server.MapPath("~") + picture_path);//delete previous photo
                if (System.IO.File.Exists(dp_path))
                {
                    System.IO.File.Delete(dp_path);
                    // Clears the picture column and Session["AVATAR"] and saves at once; this only
                    // runs when the file existed on disk.
                    deletePicture();
                }
            }

            //only update data that are not null in model view
            if (new_Model.fname != null && new_Model.fname != user.fname) 
            {
                user.fname = new_Model.fname;
            }
            if (new_Model.lname != null && new_Model.lname != user.lname)
            {
                user.lname = new_Model.lname;
            }
            // Rebuilt on every save, whether or not a name changed.
            Session["FULL NAME"] = user.fname + " " + user.lname;
            if (new_Model.email != null && new_Model.email != user.email)
            {
                user.email = new_Model.email;
            }
            // A null password field keeps the stored hash; any other value is hashed with
            // Crypto.HashPassword before it is stored.
            if (new_Model.password != null && new_Model.password != user.password)
            {
                user.password = Crypto.HashPassword(new_Model.password);
            }
            //only update username if it is not equal the previous username
            if (new_Model.username != null && new_Model.username != user.username)
            {
                // Must run while user.username still holds the old name, because changeUsername
                // finds the dependent rows by it.
                changeUsername(user.username, new_Model.username);
                user.username = new_Model.username;//changes when all FK usernames are saved
            }
            // Set before the redirect so later lookups by Session["USER"] find the renamed user.
            Session["USER"] = user.username;
            // One save for the field edits, the new picture path and the username rewrites.
            db.SaveChanges();
            return RedirectToAction("Profile", "Home");
        }

        /// <summary>
        /// Loads every Comment, Post, user_like, user_dislike, comment_like, comment_dislike and
        /// Code row whose FK_username equals usr and sets it to n_usr. The edits are only tracked
        /// here and are written by the caller's SaveChanges; an empty list leaves nothing to
        /// change.
        /// </summary>
        private void changeUsername(string usr, string n_usr)
        {
            var comment = db.Comments.Where(c => c.FK_username == usr).ToList();
            var post = db.Posts.Where(c => c.FK_username == usr).ToList();
            var ulike = db.user_like.Where(c => c.FK_username == usr).ToList();
            var udislike = db.user_dislike.Where(c => c.FK_username == usr).ToList();
            var clike = db.comment_like.Where(c => c.FK_username == usr).ToList();
            var cdislike = db.comment_dislike.Where(c => c.FK_username == usr).ToList();
            var codes = db.Codes.Where(c => c.FK_username == usr).ToList();
            //update comment usernames
            for (int i = 0; i < comment.Count();i++) 
            {
                comment[i].FK_username = n_usr;
            }
            //update post usernames
            for (int i = 0; i < post.Count(); i++)
            {
                post[i].FK_username = n_usr;
            }
            //update like usernames
            for (int i = 0; i < ulike.Count(); i++)
            {
                ulike[i].FK_username = n_usr;
            }
            //update dislike usernames
            for (int i = 0; i < udislike.Count(); i++)
            {
                udislike[i].FK_username = n_usr;
            }
            //update comment like and dislike usernames
            for (int i = 0; i < clike.Count(); i++)
            {
                clike[i].FK_username = n_usr;
            }
            for (int i = 0; i < cdislike.Count(); i++)
            {
                cdislike[i].FK_username = n_usr;
            }
            //update password reset code usernames
            for (int i = 0; i < codes.Count(); i++)
            {
                codes[i].FK_username = n_usr;
            }
        }
        /// <summary>
        /// Looks the user up again by Session["USER"], clears the stored picture path, saves
        /// immediately and clears Session["AVATAR"]; it does not touch the file on disk.
        /// </summary>
        public void deletePicture()
        {
            var temp = Session["USER"].ToString();
            var user = db.users.Where(c => c.username.Equals(temp)).Select(c => c).Single();//select user based on username from session
            user.picture = null;
            db.SaveChanges();
            Session["AVATAR"] = null;
        }
    }
}
