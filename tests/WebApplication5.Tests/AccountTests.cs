/*
 * Tests sign-up, login and logout through real HTTP calls to the running site, each test making
 * its own user with Site.NewUser so that tests don't share state. The endpoints answer "1" or "0"
 * as plain text. Whether a session is logged in is judged by whether the hot page shows "First
 * <name>".
 */
namespace WebApplication5.Tests
{
    public class AccountTests
    {
        [Fact]
        public void SignUpTakesTheNameAndValidateTellsTakenFromFree()
        {
            Site.NewUser(out var name);
            var visitor = new Site();
            // validate gives "1" for a name already taken and "0" for a fresh name nobody has
            // signed up with.
            Assert.Equal("1", visitor.Post("/Default1/validate", "name", name));
            Assert.Equal("0", visitor.Post("/Default1/validate", "name", Site.NewName()));
        }

        [Fact]
        public void LoginNeedsTheRightPasswordAndShowsTheFullName()
        {
            Site.NewUser(out var name);
            var other = new Site();
            Assert.Equal("0", other.Post("/Default1/login", "us", name, "pass", "wrong"));
            Assert.DoesNotContain("First " + name, other.Get("/Default1/hot"));
            Assert.Equal("1", other.Post("/Default1/login", "us", name, "pass", "pw"));
            Assert.Contains("First " + name, other.Get("/Default1/hot"));
            // Reads the database named by DATABASE with the sqlite3 tool: no username comes back
            // for the plain text "pw", so the password column must not hold the password as typed.
            var sqlite = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("sqlite3",
                new[] { System.Environment.GetEnvironmentVariable("DATABASE"), "select username from user where password = 'pw'" }) { RedirectStandardOutput = true });
            Assert.DoesNotContain(name, sqlite.StandardOutput.ReadToEnd());
        }

        [Fact]
        public void LogoutEndsTheSession()
        {
            var site = Site.NewUser(out var name);
            site.Get("/Default1/logout");
            var page = site.Get("/Default1/hot");
            Assert.DoesNotContain("First " + name, page);
            Assert.Contains("id=\"login\"", page);
        }
    }
}
