/*
 * Tests uploads and the public feeds: fresh and hot, post votes, the liked and disliked lists, and
 * caption search. Each test puts its user's unique name into its captions, so it can pick its own
 * posts out of feeds that other tests also fill. pageSize=100000 fetches a whole feed in one page.
 */
using System.Linq;
using System.Net;
using System.Net.Http;

namespace WebApplication5.Tests
{
    public class FeedTests
    {
        [Fact]
        public void AnUploadedPostShowsInFreshWithItsImage()
        {
            var site = Site.NewUser(out var name);
            var post = site.Upload("upload " + name);
            Assert.Equal(name, post.GetProperty("FK_username").GetString());
            Assert.Equal(0, post.GetProperty("points").GetInt32());
            // The uploaded file is served back under /images/posts/ with the post's name, byte for
            // byte.
            var image = site.Http.GetByteArrayAsync("/images/posts/" + post.GetProperty("postName").GetString()).Result;
            Assert.Equal(Site.Image, image);
            // The same upload with a .aspx file name must get 400 and must not create a post.
            var script = new MultipartFormDataContent { { new StringContent("script " + name), "caption" }, { new ByteArrayContent(Site.Image), "uploadImage", "pic.aspx" } };
            Assert.Equal(HttpStatusCode.BadRequest, site.Http.PostAsync("/Default1/fun_uploadImage", script).Result.StatusCode);
            Assert.DoesNotContain(site.Fresh(), p => p.GetProperty("caption").GetString() == "script " + name);
        }

        [Fact]
        public void VotesAddTakeBackAndTurnOver()
        {
            var site = Site.NewUser(out var name);
            var post = site.Upload("votes " + name);
            string postName = post.GetProperty("postName").GetString(), id = post.GetProperty("postId").ToString();
            // The vote codes match the comment votes: 0 adds, 1 takes back, 2 turns over.
            // pointchange gives the post's score.
            string vote(string kind) => site.Get($"/Default1/{kind}?postName={postName}");
            Assert.Equal("0", vote("upvote"));
            Assert.Equal("1", site.Get("/Default1/pointchange?postId=" + id));
            // getMatches lists the posts the session's user liked and getUnlikes the ones they
            // disliked, so after the turnover the post moves from the first list to the second.
            Assert.Contains(site.Json("/Default1/getMatches"), l => l.GetProperty("FK_postName").GetString() == postName);
            Assert.Equal("1", vote("upvote"));
            Assert.Equal("0", site.Get("/Default1/pointchange?postId=" + id));
            Assert.Equal("0", vote("upvote"));
            Assert.Equal("2", vote("downvote"));
            Assert.Equal("-1", site.Get("/Default1/pointchange?postId=" + id));
            Assert.Empty(site.Json("/Default1/getMatches"));
            Assert.Single(site.Json("/Default1/getUnlikes"));
            var other = Site.NewUser(out _);
            // The second user's upvote counts for the session's own user even with userName naming
            // the first user: it shows in the second user's likes, and the first user's dislike
            // stays.
            Assert.Equal("0", other.Get($"/Default1/upvote?userName={name}&postName={postName}"));
            Assert.Single(other.Json("/Default1/getMatches"));
            Assert.Single(site.Json("/Default1/getUnlikes"));
        }

        [Fact]
        public void APostMovesFromFreshToHotAtFivePoints()
        {
            var site = Site.NewUser(out var name);
            var postName = site.Upload("hot " + name).GetProperty("postName").GetString();
            bool inHot() => site.Json("/Default1/getHot?pageIndex=0&pageSize=100000").Any(p => p.GetProperty("postName").GetString() == postName);
            // Five other users upvote once each. Before each vote the post has 0 to 4 points and
            // is not in hot; after the fifth it is in hot and no longer in fresh.
            for (int i = 1; i <= 5; i++)
            {
                Assert.False(inHot());
                Site.NewUser(out _).Get($"/Default1/upvote?postName={postName}");
            }
            Assert.True(inHot());
            Assert.DoesNotContain(site.Fresh(), p => p.GetProperty("postName").GetString() == postName);
        }

        [Fact]
        public void SearchFindsCaptionsThatHoldTheQuery()
        {
            var site = Site.NewUser(out var name);
            site.Upload("a red kite " + name);
            site.Upload("a blue boat " + name);
            // The query holds the user's unique name, so only this test's posts can match. The
            // second query matches nothing and gets the empty-result text.
            var page = site.Get("/Default1/Search?query=kite " + name);
            Assert.Contains("a red kite " + name, page);
            Assert.DoesNotContain("a blue boat " + name, page);
            Assert.Contains("No post matches.", site.Get("/Default1/Search?query=nothing" + name));
        }
    }
}
