/*
 * Tests password reset: send_email with a username, reading the mailed code from the file named by
 * MAIL_LOG, then verify_code and change_password. The reset state lives in the visitor's session:
 * a new Site without its cookies is refused even the right code, and change_password acts on the
 * session that verified.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace WebApplication5.Tests
{
    public class ForgetPasswordTests
    {
        // The code in the last mail to the address, as the mail host's stand-in logged it.
        static string MailedCode(string email)
        {
            // Tries up to 50 times, 100 ms apart (about five seconds), in case the mail is logged
            // after send_email has returned. Messages are split on END MESSAGE, and the code is
            // the line of digits just before a closing line of dashes.
            for (int tries = 0; tries < 50; tries++, System.Threading.Thread.Sleep(100))
            {
                var mail = File.ReadAllText(Environment.GetEnvironmentVariable("MAIL_LOG"))
                    .Split("END MESSAGE").LastOrDefault(m => m.Contains("To: " + email));
                if (mail != null) return Regex.Match(mail, @"\n(\d+)\s*-+\s*$").Groups[1].Value;
            }
            throw new Exception("no mail to " + email);
        }

        [Fact]
        public void AMailedCodeLetsTheUserSetANewPassword()
        {
            Site.NewUser(out var name);
            var visitor = new Site();
            Assert.Equal("1", visitor.Post("/Forget_Password/send_email", "username", name));
            var code = MailedCode(name + "@mail.example");
            Assert.Equal("0", new Site().Post("/Forget_Password/verify_code", "code", code));
            // A code that is accepted is echoed back as the answer, and a refused one gives "0".
            Assert.Equal(code, visitor.Post("/Forget_Password/verify_code", "code", code));
            visitor.Post("/Forget_Password/change_password", "new_pass", "reset");
            Assert.Equal("0", visitor.Post("/Default1/login", "us", name, "pass", "pw"));
            Assert.Equal("1", visitor.Post("/Default1/login", "us", name, "pass", "reset"));
        }

        [Fact]
        public void AnUnknownUserAndAWrongCodeAreRefused()
        {
            var visitor = new Site();
            Assert.Equal("0", visitor.Post("/Forget_Password/send_email", "username", Site.NewName()));
            Assert.Equal("0", visitor.Post("/Forget_Password/verify_code", "code", "99999"));
            // Without a verified code, the Change page still shows the send_email form.
            Assert.Contains("Forget_Password/send_email", visitor.Get("/Forget_Password/Change"));
            Site.NewUser(out var name);
            Assert.Equal("1", visitor.Post("/Forget_Password/send_email", "username", name));
            var code = MailedCode(name + "@mail.example");
            // After these three wrong codes, even the right code is refused, as the next assert
            // checks.
            foreach (var wrong in new[] { "abc", "12", "13" }) Assert.Equal("0", visitor.Post("/Forget_Password/verify_code", "code", wrong));
            Assert.Equal("0", visitor.Post("/Forget_Password/verify_code", "code", code));
        }
    }
}
