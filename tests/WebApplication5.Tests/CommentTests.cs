/*
 * Tests comments on a post and votes on comments. AddComment posts the comment, checks that its
 * text shows on the post page, and takes the comment_Id from the last commentpointchange link
 * there as the new comment's id. The vote test then drives that id through the add, take-back and
 * turn-over cases and checks the liked and disliked lists.
 */
using System.Linq;
using System.Text.RegularExpressions;

namespace WebApplication5.Tests
{
    public class CommentTests
    {
        static string AddComment(Site site, string postName, string text)
        {
            site.Post("/Posts/addComment", "content", text, "postName", postName);
            var page = site.Get("/Posts/view?name=" + postName);
            Assert.Contains(text, page);
            // Last() picks the final match on the page, which the tests use as the comment just
            // added.
            return Regex.Matches(page, @"commentpointchange\?comment_Id=(\d+)").Last().Groups[1].Value;
        }

        [Fact]
        public void ACommentShowsOnThePostAndCountsOnIt()
        {
            var site = Site.NewUser(out var name);
            var postName = site.Upload("commented " + name).GetProperty("postName").GetString();
            AddComment(site, postName, "first comment by " + name);
            var post = site.Fresh().Single(p => p.GetProperty("postName").GetString() == postName);
            // The comment count comes both from getFresh's comments field and from the "N
            // comments" text on the post page.
            Assert.Equal(1, post.GetProperty("comments").GetInt32());
            Assert.Contains("1 comments", site.Get("/Posts/view?name=" + postName));
        }

        [Fact]
        public void CommentVotesAddTakeBackAndTurnOver()
        {
            var site = Site.NewUser(out var name);
            var postName = site.Upload("comment votes " + name).GetProperty("postName").GetString();
            var id = AddComment(site, postName, "vote on me " + name);
            // From the asserts, a vote answers 0 when it adds a vote, 1 when it takes back the
            // same vote, and 2 when it turns an opposite vote over. commentpointchange gives the
            // score: up gives 1, up again gives 0, up gives 1 again, then down gives -1.
            string vote(string kind) => site.Get($"/Posts/{kind}?comment_Id={id}");
            string points() => site.Get("/Posts/commentpointchange?comment_Id=" + id);
            Assert.Equal("0", vote("upvoteComment"));
            Assert.Equal("1", points());
            Assert.Single(site.Json("/Posts/getLikedComments?postName=" + postName));
            Assert.Equal("1", vote("upvoteComment"));
            Assert.Equal("0", points());
            Assert.Equal("0", vote("upvoteComment"));
            Assert.Equal("2", vote("downvoteComment"));
            Assert.Equal("-1", points());
            Assert.Empty(site.Json("/Posts/getLikedComments?postName=" + postName));
            Assert.Single(site.Json("/Posts/getdisLikedComments?postName=" + postName));
        }
    }
}
