/*
 * Shows a post page with its comments and the signed-in user's comment votes, and serves small
 * actions that add a comment, report whether the user liked or disliked a post, and switch the
 * user's like or dislike on a comment. Every action except view reads the user name from
 * Session["USER"] with no null check, so those actions throw when no one is signed in. All actions
 * share one userModelEntities context. Adds, removals and point edits are written only when
 * SaveChanges runs. The vote actions keep each comment's points in step with its like and dislike
 * rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using WebApplication5.Models;

namespace WebApplication5.Controllers
{
    public class PostsController : Controller
    {
        /// <summary>
        /// One context per controller instance, so every action's queued changes and its
        /// SaveChanges go through this field.
        /// </summary>
        private userModelEntities db = new userModelEntities();
        // GET: Posts
        public ActionResult view(string name)
        {
            commentViewModel viewmodel;
            viewmodel = new commentViewModel();
            // SingleOrDefault yields null when no post has this name, which leads to the redirect
            // below, and throws if more than one post matches.
            viewmodel.post = db.Posts.Where(c => c.postName.Equals(name)).SingleOrDefault();
            viewmodel.comments = db.Comments.Where(c=>c.FK_postName.Equals(name)).ToList();
            // Visitors who are not signed in get no liked or disliked lists, so those view-model
            // properties keep whatever commentViewModel gives them by default.
            if (Session["USER"] != null)
            {
                string usr = Session["USER"].ToString();
                // The join limits the user's comment likes to comments that belong to this post.
                viewmodel.liked_comments =
                (from c in db.comment_like
                join d in db.Comments on c.FK_commentId equals d.Id
                where c.FK_username == usr && d.FK_postName == name
                select c).ToList();
                viewmodel.disliked_comments =
                (from c in db.comment_dislike
                join d in db.Comments on c.FK_commentId equals d.Id
                where c.FK_username == usr && d.FK_postName == name
                select c).ToList();
            }
            if (viewmodel.post != null)
            {
                return View(viewmodel);
            }
            else
                return RedirectToAction("Index", "Default1");

        }
        public ActionResult getLikedComments(string postName)
        {
            List<comment_like> selectlist;
            // With proxy creation off, the query returns plain comment_like objects for Json to
            // serialize instead of lazy-loading proxies. The setting stays off for the rest of
            // this context's life.
            db.Configuration.ProxyCreationEnabled = false;
            string usr = Session["USER"].ToString();
            selectlist =
               (from c in db.comment_like
                join d in db.Comments on c.FK_commentId equals d.Id
                where c.FK_username == usr && d.FK_postName == postName
                select c).ToList();
           // AllowGet is needed because MVC's Json result refuses GET requests otherwise.
           return Json(selectlist, JsonRequestBehavior.AllowGet);
        }
          public ActionResult getdisLikedComments(string postName)
        {
            List<comment_dislike> selectlist;
            db.Configuration.ProxyCreationEnabled = false;
            string usr = Session["USER"].ToString();
            selectlist =
               (from c in db.comment_dislike
                join d in db.Comments on c.FK_commentId equals d.Id
                where c.FK_username == usr && d.FK_postName == postName
                select c).ToList();
            return Json(selectlist, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// The new comment and the post's comment counter are saved by the same SaveChanges call,
        /// so they are written together.
        /// </summary>
        public void addComment(String content, String postName) {
            Comment comment;
            comment = new Comment();
            comment.comment_Text = content;
            comment.FK_username = Session["USER"].ToString();
            comment.FK_postName = postName;
            // Points start at zero and are then moved only by upvoteComment and downvoteComment.
            comment.points = 0;
            if (Session["AVATAR"] != null)
            {
                comment.user_picture = Session["AVATAR"].ToString();
            }
            comment.date_time = DateTime.Now;
            db.Comments.Add(comment);
            // Single throws if no post has this name, before anything is saved.
            Post post = (from c in db.Posts
                         where c.postName == postName
                         select c).Single();
            post.comments = post.comments + 1;
            try
            {
                db.SaveChanges();
            }
            catch (System.Data.Entity.Validation.DbEntityValidationException e)
            {
                // Flattens every property validation message into the exception text, then throws
                // again so the details appear in the error.
                var errorMessages = e.EntityValidationErrors
            .SelectMany(x => x.ValidationErrors)
            .Select(x => x.ErrorMessage);

                // Join the list to a single string.
                var fullErrorMessage = string.Join("; ", errorMessages);

                // Combine the original exception message with the new one.
                var exceptionMessage = string.Concat(e.Message, " The validation errors are: ", fullErrorMessage);

                // Throw a new DbEntityValidationException with the improved exception message.
                throw new System.Data.Entity.Validation.DbEntityValidationException(exceptionMessage, e.EntityValidationErrors);
            }
        }
        /// <summary>
        /// Returns the number of user_like rows for this user and post, so 0 means the post is not
        /// liked.
        /// </summary>
        public int isLike(String postName)
        {
            String usr = Session["USER"].ToString();
            return
                (from c in db.user_like
                 where c.FK_username == usr && c.FK_postName == postName
                 select c).ToList().Count();
        }
        public int isDislike(String postName) {
            String usr = Session["USER"].ToString();
            return
                (from c in db.user_dislike
                 where c.FK_username == usr && c.FK_postName == postName
                 select c).ToList().Count();
        }
        /// <summary>
        /// Switches the user's like on a comment and returns what changed. 1 means an existing like
        /// was removed (points -1). 0 means a like was added (points +1). 2 means a like was added
        /// and a dislike removed (points +2). Example: a comment at 3 points that the user had
        /// disliked ends at 5 and returns 2.
        /// </summary>
        public int upvoteComment(String comment_Id)
        {
          
            String usr = Session["USER"].ToString();
            // int.Parse throws FormatException for text that is not a whole number.
            int commentId = int.Parse(comment_Id);
            int cal = (from c in db.comment_like
                       where c.FK_commentId == commentId && c.FK_username == usr
                       select c).Count();
            // Single throws if the comment id does not exist.
            Comment postComment = (from c in db.Comments
                                   where c.Id == commentId
                                   select c).Single();
            if (cal != 0)
            {
                    comment_like comment_Like = (from c in db.comment_like
                                                 where c.FK_commentId == commentId && c.FK_username == usr
                                                 select c).Single();
                    db.comment_like.Remove(comment_Like);
                    postComment.points = postComment.points - 1;
                    db.SaveChanges();
                    return 1;
               
            }
            else
            {
                comment_like insert_comment_like;
                insert_comment_like = new comment_like();
                insert_comment_like.FK_commentId = commentId;
                insert_comment_like.FK_username = usr;
                db.comment_like.Add(insert_comment_like);
                postComment.points = postComment.points + 1;
                // cal is reused to check for a dislike that the new like must replace, so one user
                // never holds both votes on the comment.
                cal = (from c in db.comment_dislike
                       where c.FK_commentId == commentId && c.FK_username == usr
                       select c).Count();
                if (cal != 0)
                {
                       comment_dislike comment_disLike = (from c in db.comment_dislike
                                                          where c.FK_commentId == commentId && c.FK_username == usr
                                                          select c).Single();
                       db.comment_dislike.Remove(comment_disLike);
                        // This second +1 cancels the -1 that the removed dislike had applied.
                        postComment.points = postComment.points + 1;
                        db.SaveChanges();
                        return 2;
                }
                else
                {
                    // This save writes the like row and the +1 together.
                    db.SaveChanges();
                    return 0;
                }
                
            }
        }
        /// <summary>
        /// Mirror of upvoteComment for dislikes. 1 means a dislike was removed (points +1). 0 means
        /// a dislike was added (points -1). 2 means a dislike was added and a like removed (points
        /// -2). Example: 4 points with an existing like ends at 2.
        /// </summary>
        public int downvoteComment(String comment_Id)
        {
            String usr = Session["USER"].ToString();
            int commentId = int.Parse(comment_Id);
            int cal = (from c in db.comment_dislike
                       where c.FK_commentId == commentId && c.FK_username == usr
                       select c).Count();
            Comment postComment = (from c in db.Comments
                                   where c.Id == commentId
                                   select c).Single();
            if (cal != 0)
            {
                comment_dislike comment_DisLike = (from c in db.comment_dislike
                                                   where c.FK_commentId == commentId && c.FK_username == usr
                                                   select c).Single();
                
                    db.comment_dislike.Remove(comment_DisLike);
                    postComment.points = postComment.points + 1;
                    db.SaveChanges();
                    return 1;
                
            }
            else
            {
                comment_dislike insert_comment_dislike;
                insert_comment_dislike = new comment_dislike();
                insert_comment_dislike.FK_commentId = commentId;
                insert_comment_dislike.FK_username = usr;
                db.comment_dislike.Add(insert_comment_dislike);
                postComment.points = postComment.points - 1;
                // Checks for a like that the new dislike must replace.
                cal = (from c in db.comment_like
                       where c.FK_commentId == commentId && c.FK_username == usr
                       select c).Count();
                if (cal != 0)
                {
                    comment_like comment_Like = (from c in db.comment_like
                                                    where c.FK_commentId == commentId && c.FK_username == usr
                                                    select c).Single();
                        
                        db.comment_like.Remove(comment_Like);
                        // This second -1 cancels the +1 that the removed like had applied.
                        postComment.points = postComment.points - 1;
                        db.SaveChanges();
                        return 2;
                    
                }
                else
                {
                    db.SaveChanges();
                    return 0;
                }
               
            }
        }
        /// <summary>
        /// Returns the comment's stored points so the caller can show the total after a vote.
        /// Single throws for an unknown id, and .Value throws when points is null.
        /// </summary>
        public int commentpointchange(String comment_Id)
        {
            int commentId = int.Parse(comment_Id);
            Comment postComment = (from c in db.Comments
                                   where c.Id == commentId
                                   select c).Single();
            return postComment.points.Value;
        }

    }
}
