/*
 * Serves a user's profile pages and the JSON data they page through: posts, likes and comments
 * each return the view for an existing user or redirect to the hot listing, and the matching get
 * methods return one page of posts authored, liked or commented on by a named user.
 */
using System.Linq;
using System.Web;
using System.Web.Mvc;
using WebApplication5.Models;

namespace WebApplication5.Controllers
{
    public class HomeController : Controller
    {
        userModelEntities db = new userModelEntities();
        public ActionResult Profile()
        {
            // Sends the signed-in name from Session["USER"] to posts, which redirects when no user
            // has that name.
            return RedirectToAction("posts", "Home", new { usr = Session["USER"] });
        }
        public ActionResult posts(string usr)
        {
            var cs = db.users.Where(c => c.username == usr).SingleOrDefault();
            if (cs == null)
            {
                return RedirectToAction("hot", "Default1");
            }
            return View(cs);
        }

        public ActionResult getPosts(int pageIndex, int pageSize, string usr_Name)
        {
            // Turning off proxy creation makes Entity Framework return plain Post objects, which
            // the JSON serializer can write without following lazy-loaded links.
            db.Configuration.ProxyCreationEnabled = false;
            // Most points first; pageIndex is zero-based, so pageIndex 2 with pageSize 10 skips 20
            // posts and returns the 21st to 30th.
            IQueryable<Post> posts = db.Posts.OrderByDescending(c => c.points).Where(c => c.FK_username == usr_Name).Skip(pageIndex * pageSize).Take(pageSize);
            return Json(posts.ToList(), JsonRequestBehavior.AllowGet);
        }


        public ActionResult likes(string usr)
        {
            var cs = db.users.Where(c => c.username == usr).SingleOrDefault();
            if (cs == null)
            {
                return RedirectToAction("hot", "Default1");
            }
            return View(cs);
        }
        public ActionResult getLikes(int pageIndex, int pageSize, string user_Name)
        {
            db.Configuration.ProxyCreationEnabled = false;
            var x = from c in db.Posts
                    join u in db.user_like on c.postName equals u.FK_postName
                    select new { c, u };
            // Unlike getPosts, these pages run from fewest points to most.
            var x2 = x.OrderBy(c => c.c.points);
            var x3 = x2.Where(c => c.u.FK_username == user_Name);
            IQueryable<Post> posts = x3.Select(c => c.c).Skip(pageIndex * pageSize).Take(pageSize);
            return Json(posts.ToList(), JsonRequestBehavior.AllowGet);
        }


        public ActionResult comments(string usr)
        {
            var cs = db.users.Where(c => c.username == usr).SingleOrDefault();
            if (cs == null)
            {
                return RedirectToAction("hot", "Default1");
            }
            return View(cs);
        }
        public ActionResult getComments(int pageIndex, int pageSize, string user_Name)
        {
            db.Configuration.ProxyCreationEnabled = false;
            var x = from c in db.Posts
                    join u in db.Comments on c.postName equals u.FK_postName
                    select new { c, u };
            var x2 = x.OrderBy(c => c.c.points);
            var x3 = x2.Where(c => c.u.FK_username == user_Name);
            // Each comment yields its own join row, so a post commented on twice appears twice
            // within the page.
            IQueryable<Post> posts = x3.Select(c => c.c).Skip(pageIndex * pageSize).Take(pageSize);
            // Grouping by postId after paging folds those repeats into one group per post, so a
            // page may hold fewer groups than pageSize.
            var posts2 = posts.GroupBy(c => c.postId).ToList();
            return Json(posts2, JsonRequestBehavior.AllowGet);
        }



    }


}
