using System.Linq;
using System.Net.Http;

namespace WebApplication5.Tests
{
    public class ProfileTests
    {
        // Posts the account form of Settings/account; returns the page it ends on.
        static string SaveSettings(Site site, bool picture, params string[] fields)
        {
            var form = new MultipartFormDataContent();
            for (int i = 0; i < fields.Length; i += 2) form.Add(new StringContent(fields[i + 1]), fields[i]);
            if (picture) form.Add(new ByteArrayContent(Site.Image), "imageBrowse", "me.png");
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
            site.Get($"/Default1/upvote?userName={name}&postName={liked}");
            site.Post("/Posts/addComment", "content", "one", "postName", commented);
            site.Post("/Posts/addComment", "content", "two", "postName", commented);

            Assert.Contains("(" + name + ")", site.Get("/Home/Profile"));
            Assert.Equal(new[] { own }, Names(site, "/Home/getPosts?pageIndex=0&pageSize=10&usr_Name=" + name));
            Assert.Equal(new[] { liked }, Names(site, "/Home/getLikes?pageIndex=0&pageSize=10&user_Name=" + name));
            Assert.Equal(new[] { commented }, Names(site, "/Home/getComments?pageIndex=0&pageSize=10&user_Name=" + name));
        }

        [Fact]
        public void ChangedNamesKeepThePostsAndTheNewPasswordLogsIn()
        {
            var site = Site.NewUser(out var name);
            var postName = site.Upload("renamed " + name).GetProperty("postName").GetString();
            var newName = Site.NewName();
            var page = SaveSettings(site, false, "fname", "Renamed", "lname", "Person", "username", newName, "password", "new");
            Assert.Contains("Renamed Person (" + newName + ")", page);
            Assert.Equal(new[] { postName }, Names(site, "/Home/getPosts?pageIndex=0&pageSize=10&usr_Name=" + newName));
            Assert.Empty(site.Json("/Home/getPosts?pageIndex=0&pageSize=10&usr_Name=" + name));
            var again = new Site();
            Assert.Equal("0", again.Post("/Default1/login", "us", newName, "pass", "pw"));
            Assert.Equal("1", again.Post("/Default1/login", "us", newName, "pass", "new"));
        }

        [Fact]
        public void APictureBecomesTheAvatarUntilDeleted()
        {
            var site = Site.NewUser(out var name);
            var page = SaveSettings(site, true);
            var src = System.Text.RegularExpressions.Regex.Match(page, "class=\"avatar\" src=\"(/images/dp/[^\"]+)\"").Groups[1].Value;
            Assert.Equal(Site.Image, site.Http.GetByteArrayAsync(src).Result);
            page = SaveSettings(site, false, "hid_del", "delete");
            Assert.DoesNotContain("class=\"avatar\"", page);
            Assert.Equal(System.Net.HttpStatusCode.NotFound, site.Http.GetAsync(src).Result.StatusCode);
        }
    }
}
