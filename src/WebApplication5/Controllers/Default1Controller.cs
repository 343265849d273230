/*
 * An ASP.NET MVC controller that handles sign-up, login and logout through session keys, image
 * post uploads, paged JSON feeds, like and dislike toggling, and caption search. Login stores the
 * username in Session["USER"]. Upload and the vote actions read that key, and the match lists
 * depend on it. Posts are split between feeds by points: 5 or more is hot and below 5 is fresh.
 * The vote actions move posts between feeds by changing points as they add or remove like and
 * dislike rows. One database context per controller instance tracks every change until SaveChanges
 * writes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using WebApplication5.Models;
using System.Data.Entity.Validation;
using System.Data.Entity;
using System.IO;
using System.Web.Helpers;

namespace WebApplication5.Controllers
{
    public class Default1Controller : Controller
    {

        /// <summary>
        /// Entities loaded or added through this context in a request are tracked, so edits such as
        /// post.points changes are written by the next SaveChanges.
        /// </summary>
        private userModelEntities db = new userModelEntities();
        /// <summary>
        /// Path.GetExtension returns the extension with its leading dot, so entries carry dots and
        /// are matched against the lower-cased extension.
        /// </summary>
        public static readonly string[] imageExtensions = { ".jpg", ".jpeg", ".png", ".gif", ".bmp", ".webp" };

        public ActionResult Index()
        {
            return RedirectToAction("hot", "Default1");
        }

        public void logout()
        {
            Session["USER"] = null;
            Session["FULL NAME"] = null;
        }

        [HttpPost]
        public ActionResult signUp(user u)
        {
            // Stores a salted hash string instead of the plain password; login checks it with
            // Crypto.VerifyHashedPassword.
            u.password = Crypto.HashPassword(u.password);
            db.users.Add(u);
            db.SaveChanges();
            return RedirectToAction("Index","Default1");
        }

        [HttpPost]
        public int validate(string name)
        {

            // Returns 0 when the name is the logged-in user's own, so that name counts as free.
            // Otherwise it returns the number of users with the name, so any value above 0 means
            // taken.
            if (Session["USER"] != null&&Session["USER"].ToString().Equals(name))
            {
                return 0;
            }
            int c = db.users.Where(usr => usr.username.Equals(name)).ToList().Count;
            return c;

        }

        [HttpPost]
        public int login(string us, string pass)
        {
            // Loads every row with the username and verifies each stored hash in memory, because
            // VerifyHashedPassword cannot run in the database query. A null pass is checked as an
            // empty string.
            int c = db.users.Where(usr => usr.username.Equals(us)).ToList().Count(usr => Crypto.VerifyHashedPassword(usr.password, pass ?? ""));

            // The count is also the return value, so 0 tells the caller the login failed and the
            // session is left as it was.
            if(c != 0)
            {
                // Each name part is a separate query, and Single throws if the username has more
                // than one row.
                string f = db.users.Where(c1 => c1.username.Equals(us)).Select(c1 => c1.fname).Single();
                string l = db.users.Where(c2 => c2.username.Equals(us)).Select(c2 => c2.lname).Single();
                Session["USER"] = us;
                Session["FULL NAME"] = f + " "+ l;


                string AVATAR = db.users.Where(c4 => c4.username.Equals(us)).Select(c4 => c4.picture).SingleOrDefault();
                // Both branches end up storing AVATAR. In the null case this clears an avatar left
                // by an earlier login in the same session.
                if(AVATAR != null)
                {
                    Session["AVATAR"] = AVATAR;
                }
                else
                {
                    Session["AVATAR"] = null;
                }



            }

            return c;
        }

        [HttpPost]
        public ActionResult fun_uploadImage(postDataViewModel postedImage)
        {
            Post myimage = new Post();

            var FileName = Path.GetFileNameWithoutExtension(postedImage.uploadImage.FileName);
            var MyExtension = Path.GetExtension(postedImage.uploadImage.FileName);
            // ToLower makes the check case-insensitive, so ".PNG" passes. A file with no extension
            // gives an empty string and gets a 400 response.
            if (!imageExtensions.Contains(MyExtension.ToLower()))
            {
                Response.StatusCode = 400;
                return Content("Only image files can be posted.");
            }
            // The stored name joins username, original base name, a time stamp and the extension.
            // In "yymmssfff", mm is minutes, so the stamp holds year, minute, second and
            // milliseconds.
            FileName = Session["USER"]+FileName+DateTime.Now.ToString("yymmssfff") + MyExtension;

            myimage.caption = postedImage.caption;
            myimage.FK_username = Session["USER"].ToString();
            myimage.points = 0;
            myimage.postName = FileName;
            myimage.comments = 0;
            myimage.time = DateTime.Now;


            // MapPath turns the site-root folder into a disk path. The file is saved before
            // SaveChanges, so a failed save leaves the file on disk without a row.
            FileName = Path.Combine(Server.MapPath("/images/posts/") + FileName);

            postedImage.uploadImage.SaveAs(FileName);

            db.Posts.Add(myimage);
            try
            {
                db.SaveChanges();
            }
            catch (DbEntityValidationException e)
            {
                // Flattens all property validation messages into one string and rethrows with the
                // same errors, so the exception message names the failed fields.
                var errorMessages = e.EntityValidationErrors.SelectMany(x => x.ValidationErrors).Select(x => x.ErrorMessage);
                var fullErrorMessage = string.Join("; ", errorMessages);
                var exceptionMessage = e.Message + " The validation errors are: " + fullErrorMessage;
                throw new DbEntityValidationException(exceptionMessage, e.EntityValidationErrors);
            }

            return RedirectToAction("Index","Default1");
        }

        public ActionResult hot()
        {
            postViewModel p = new postViewModel();
            return View(p);
        }

        public ActionResult getMatches()
        {
            // Turns off proxies so the JSON serializer gets plain entities rather than
            // lazy-loading proxy types.
            db.Configuration.ProxyCreationEnabled = false;
            if (Session["USER"] != null)
            {
                var temp_usr = Session["USER"].ToString();

                var DBJ = (from c in db.user_like
                           where c.FK_username == temp_usr
                           select c);

                return Json(DBJ.ToList(), JsonRequestBehavior.AllowGet);
            }

            // "null".ToList() is a list of the characters n, u, l, l, so the client receives a
            // four-element array instead of a JSON null.
            return Json("null".ToList(), JsonRequestBehavior.AllowGet);
        }

        public ActionResult getUnlikes()
        {
            db.Configuration.ProxyCreationEnabled = false;
            if (Session["USER"] != null)
            {
                var temp_usr = Session["USER"].ToString();

                var DBJ = (from c in db.user_dislike
                           where c.FK_username == temp_usr
                           select c);

                return Json(DBJ.ToList(), JsonRequestBehavior.AllowGet);
            }

            return Json("null".ToList(), JsonRequestBehavior.AllowGet);
        }

        public ActionResult getHot(int pageIndex, int pageSize)
        {

            db.Configuration.ProxyCreationEnabled = false;
            // Zero-based paging after ordering by points, highest first. For example, pageIndex 2
            // and pageSize 10 skip 20 posts and return up to 10.
            var databaseJson = db.Posts.OrderByDescending(c=>c.points).Where(c=>c.points>=5).Skip(pageIndex*pageSize).Take(pageSize);
            return Json(databaseJson.ToList(), JsonRequestBehavior.AllowGet);
        }

        public ActionResult getFresh(int pageIndex, int pageSize)
        {

            db.Configuration.ProxyCreationEnabled = false;
            // Covers the posts below the hot threshold of 5, ordered lowest points first.
            var databaseJson = db.Posts.OrderBy(c => c.points).Where(c=>c.points<5).Skip(pageIndex * pageSize).Take(pageSize);
            return Json(databaseJson.ToList(), JsonRequestBehavior.AllowGet);
        }

        public ActionResult fresh()
        {
            return View();
        }

        /// <summary>
        /// Returns 1 when an existing like is removed (points -1), 2 when a dislike is replaced by
        /// a like (points +2) and 0 for a new like (points +1). It needs a logged-in session, and
        /// Single throws for an unknown postName.
        /// </summary>
        public int upvote(String postName)
        {
            String userName = Session["USER"].ToString();
            var search = db.user_like.Where(c => c.FK_postName == postName && c.FK_username == userName).ToList();
            var cr = search.Count();

            // The post is tracked, so its points change is written by the same SaveChanges as the
            // like rows.
            var post = db.Posts.Where(c => c.postName == postName).Single();


            if (cr != 0)
            {
               
                var pr = db.user_like.Where(c => c.FK_postName == postName && c.FK_username == userName).Single();
                db.user_like.Remove(pr);

                post.points-=1;

                db.SaveChanges();
                return 1; //liked before ---remove 
            }
            else
            {
                user_like ul = new user_like();
                ul.FK_username = userName;
                ul.FK_postName = postName;

                post.points+=1;

                db.user_like.Add(ul);

                var search2 = db.user_dislike.Where(c => c.FK_postName == postName && c.FK_username == userName).ToList();
                var cr2 = search2.Count();
                if (cr2 != 0)
                {
                    var pr = db.user_dislike.Where(c => c.FK_postName == postName && c.FK_username == userName).Single();
                    db.user_dislike.Remove(pr);

                    // This second +1 cancels the -1 that the removed dislike had applied.
                    post.points+=1;

                    db.SaveChanges();
                    return 2;
                }
                else
                {
                    try
                    {
                        db.SaveChanges();
                        return 0;
                    }
                    catch (DbEntityValidationException e)
                    {
                        var errorMessages = e.EntityValidationErrors.SelectMany(x => x.ValidationErrors).Select(x => x.ErrorMessage);
                        var fullErrorMessage = string.Join("; ", errorMessages);
                        var exceptionMessage = string.Concat(e.Message, " The validation errors are: ", fullErrorMessage);
                        throw new DbEntityValidationException(exceptionMessage, e.EntityValidationErrors);
                    }

                }


                
            }

        }

        /// <summary>
        /// Mirrors upvote: it returns 1 when a dislike is removed (points +1), 2 when a like is
        /// replaced by a dislike (points -2) and 0 for a new dislike (points -1).
        /// </summary>
        public int downvote(String postName)
        {
            String userName = Session["USER"].ToString();
            var search = db.user_dislike.Where(c => c.FK_postName == postName && c.FK_username == userName).ToList();
            var cr = search.Count();

            var post = db.Posts.Where(c => c.postName == postName).Single();

            if (cr != 0)
            {

                var pr = db.user_dislike.Where(c => c.FK_postName == postName && c.FK_username == userName).Single();
                db.user_dislike.Remove(pr);

                post.points+=1;

                db.SaveChanges();
                return 1; //disliked before ---remove 
            }
            else
            {

                // The like is looked up before the dislike is added, so both changes go out in one
                // SaveChanges.
                var search2 = db.user_like.Where(c => c.FK_postName == postName && c.FK_username == userName).ToList();
                var cr2 = search2.Count();

                user_dislike ul = new user_dislike();
                ul.FK_username = userName;
                ul.FK_postName = postName;

                post.points-=1;

                db.user_dislike.Add(ul);
                if (cr2 != 0)
                {
                    var pr = db.user_like.Where(c => c.FK_postName == postName && c.FK_username == userName).Single();
                    db.user_like.Remove(pr);


                    // This second -1 cancels the +1 that the removed like had applied.
                    post.points-=1;

                    db.SaveChanges();
                    return 2;
                }

                try
                {
                    db.SaveChanges();
                    return 0;
                }
                catch (DbEntityValidationException e)
                {
                    var errorMessages = e.EntityValidationErrors.SelectMany(x => x.ValidationErrors).Select(x => x.ErrorMessage);
                    var fullErrorMessage = string.Join("; ", errorMessages);
                    var exceptionMessage = string.Concat(e.Message, " The validation errors are: ", fullErrorMessage);
                    throw new DbEntityValidationException(exceptionMessage, e.EntityValidationErrors);

                }
            }


            
        }

        public int pointchange(int postId)
        {
            
            // points is nullable here. .Value throws when a post has no points, and Single throws
            // when no post has the id.
            int points = db.Posts.Where(c=>c.postId==postId).Select(c=>c.points).Single().Value;

            return points;
        }

        public ActionResult Search(string query)
        {
            searchModel sm = new searchModel();
            // Contains performs a substring match on the caption inside the database query.
            sm.posts = db.Posts.Where(c => c.caption.Contains(query)).ToList();
            return View(sm);

        }
    }
}
