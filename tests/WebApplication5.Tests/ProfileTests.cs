/*
 * Tests the profile lists and the account settings form. SaveSettings reads the anti-forgery token
 * from the settings page and posts it as multipart to saveChanges, with name/value pairs and, if a
 * file name is given, the test image as imageBrowse. A failing status throws HttpRequestException.
 * Names turns a JSON list into post names, taking the first element of an item that is itself an
 * array. Each test builds its own users, posts, likes and comments, then checks that the lists and
 * pages show them.
 */
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;

namespace WebApplication5.Tests
{
    public class ProfileTests
    {
        // Posts the account form of Settings/account; returns the page it ends on.
        static string SaveSettings(Site site, string picture, params string[] fields)
        {
            var token = Regex.Match(site.Get("/Settings/account"), "__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)").Groups[1].Value;
            var form = new MultipartFormDataContent { { new StringContent(token), "__RequestVerificationToken" } };
            // fields alternate name and value, as in Site.Post.
            for (int i = 0; i < fields.Length; i += 2) form.Add(new StringContent(fields[i + 1]), fields[i]);
            if (picture != null) form.Add(new ByteArrayContent(Site.Image), "imageBrowse", picture);
            var response = site.Http.PostAsync("/Settings/saveChanges", form).Result;
            response.EnsureSuccessStatusCode();
            return response.Content.ReadAsStringAsync().Result;
        }

        static string[] Names(Site site, string path) =>
            site.Json(path).Select(p => (p.ValueKind == System.Text.Json.JsonValueKind.Array ? p[0] : p).GetProperty("postName").GetString()).ToArray();

        [Fact]
        public void TheProfileListsOwnLikedAndCommentedPosts()
        {
            var site = Site.NewUser(out var name);
            var own = site.Upload("own " + name).GetProperty("postName").GetString();
            var other = Site.NewUser(out var otherName);
            var liked = other.Upload("liked " + name).GetProperty("postName").GetString();
            var commented = other.Upload("commented " + name).GetProperty("postName").GetString();
            site.Get($"/Default1/upvote?postName={liked}");
            site.Post("/Posts/addComment", "content", "one", "postName", commented);
            // Two comments on one post must still list that post only once in getComments.
            site.Post("/Posts/addComment", "content", "two", "postName", commented);

            Assert.Contains("(" + name + ")", site.Get("/Home/Profile"));
            // Each list must hold exactly the one post meant for it: the user's own upload, the
            // post they liked, and the post they commented on.
            Assert.Equal(new[] { own }, Names(site, "/Home/getPosts?pageIndex=0&pageSize=10&usr_Name=" + name));
            Assert.Equal(new[] { liked }, Names(site, "/Home/getLikes?pageIndex=0&pageSize=10&user_Name=" + name));
            Assert.Equal(new[] { commented }, Names(site, "/Home/getComments?pageIndex=0&pageSize=10&user_Name=" + name));
        }

        [Fact]
        public void ChangedNamesKeepThePostsAndTheNewPasswordLogsIn()
        {
            var site = Site.NewUser(out var name);
            var postName = site.Upload("renamed " + name).GetProperty("postName").GetString();
            site.Post("/Posts/addComment", "content", "mine", "postName", postName);
            site.Get("/Posts/upvoteComment?comment_Id=" + Regex.Match(site.Get("/Posts/view?name=" + postName), @"comment_Id=(\d+)").Groups[1].Value);
            var newName = Site.NewName();
            var forged = new FormUrlEncodedContent(new[] { new System.Collections.Generic.KeyValuePair<string, string>("username", newName) });
            // A form without the anti-forgery token must be refused with a failing status.
            Assert.False(site.Http.PostAsync("/Settings/saveChanges", forged).Result.IsSuccessStatusCode);
            var page = SaveSettings(site, null, "fname", "Renamed", "lname", "Person", "username", newName, "password", "new");
            Assert.Contains("Renamed Person (" + newName + ")", page);
            // After the rename, the post and the comment's like follow the user to the new name,
            // and the old name lists no posts.
            Assert.Equal(new[] { postName }, Names(site, "/Home/getPosts?pageIndex=0&pageSize=10&usr_Name=" + newName));
            Assert.Empty(site.Json("/Home/getPosts?pageIndex=0&pageSize=10&usr_Name=" + name));
            Assert.Single(site.Json("/Posts/getLikedComments?postName=" + postName));
            var again = new Site();
            // The old password "pw" no longer works for the new name; only "new" logs in.
            Assert.Equal("0", again.Post("/Default1/login", "us", newName, "pass", "pw"));
            Assert.Equal("1", again.Post("/Default1/login", "us", newName, "pass", "new"));
        }

        [Fact]
        public void APictureBecomesTheAvatarUntilDeleted()
        {
            var site = Site.NewUser(out var name);
            // A .aspx picture gets a failing status, which SaveSettings turns into
            // HttpRequestException.
            Assert.Throws<HttpRequestException>(() => SaveSettings(site, "me.aspx"));
            var page = SaveSettings(site, "me.png");
            // The avatar's src under /images/dp serves the uploaded bytes. After hid_del=delete
            // the avatar is gone from the page and its URL gives 404.
            var src = System.Text.RegularExpressions.Regex.Match(page, "class=\"avatar\" src=\"(/images/dp/[^\"]+)\"").Groups[1].Value;
            Assert.Equal(Site.Image, site.Http.GetByteArrayAsync(src).Result);
            page = SaveSettings(site, null, "hid_del", "delete");
            Assert.DoesNotContain("class=\"avatar\"", page);
            Assert.Equal(System.Net.HttpStatusCode.NotFound, site.Http.GetAsync(src).Result.StatusCode);
        }
    }
}
