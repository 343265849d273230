/*
 * Runs a password reset by mailed code: send_email mails a random four-digit code to the account's
 * address, stores it in Codes and records the user in session; verify_code checks a submitted code
 * against that stored one and, on a match, marks the user in session as allowed to change; Change
 * and change_password only proceed while that mark is set. The steps share state through the
 * session keys USR_CODE, CODE_TRIES and USR_CHNG, so they must run in that order within one
 * session.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using WebApplication5.Models;
using System.Net;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Web.Helpers;

namespace WebApplication5.Controllers
{
    public class Forget_PasswordController : Controller
    {
        // GET: /Forget_Password/
        userModelEntities db = new userModelEntities();
        public ActionResult Index()
        {
            return View();
        }
        public ActionResult SendEmail()
        {
            return View();
        }
        /// <summary>
        /// Returns 1 when the mail is sent and the code stored, and 0 when no user has this name;
        /// SingleOrDefault throws if the name matches more than one user.
        /// </summary>
        public int send_email(string username)
        {
            
            var c = db.users.Where(c_ => c_.username == username).SingleOrDefault();
            if (c == null)
            {
                return 0;
            }
            var toAddress=c.email;
            var random = GenerateRandomNo();
            var Message=new MailMessage();
            Message.To.Add(toAddress);
            Message.From = new MailAddress("password-reset@mail.example");
            Message.Subject = "FORGOT PASSWORD";
            Message.Body =random.ToString();
            Message.IsBodyHtml = true;
            {
                SmtpClient smtp = new SmtpClient();
                smtp.UseDefaultCredentials = false;
                smtp.Credentials = new System.Net.NetworkCredential("password-reset@mail.example", "SMTP_PASSWORD_PLACEHOLDER");
                // The code is stored and the session set only after Send returns, so a failed send
                // leaves any earlier code and session state untouched.
                smtp.Send(Message);
                Code new_code = new Code();
                new_code.FK_username = username;
                new_code.cd = random;
                db.Codes.RemoveRange(db.Codes.Where(c_ => c_.FK_username == username));//a new code replaces the old ones
                db.Codes.Add(new_code);
                db.SaveChanges();
                Session["USR_CODE"] = username;//the code is checked for this user only, in this session
                Session["CODE_TRIES"] = 0;
                return 1;
            }
        }
        public int verify_code(string code)
        {
            int cd;
            // An unparsable code becomes 0, which GenerateRandomNo never yields.
            int.TryParse(code, out cd);
            var u = Session["USR_CODE"] as string;
            var x = db.Codes.Where(c => c.cd == cd && c.FK_username == u).FirstOrDefault();
            if(x==null)
            {
                // The miss count is reset only by send_email, so misses add up across attempts
                // against the same mailed code.
                var tries = (int)(Session["CODE_TRIES"] ?? 0) + 1;
                Session["CODE_TRIES"] = tries;
                if (tries >= 3)//three wrong codes void the mailed one
                {
                    db.Codes.RemoveRange(db.Codes.Where(c => c.FK_username == u));
                    db.SaveChanges();
                }
                return 0;
            }
            Session["USR_CHNG"] = x.FK_username.ToString();
            // Returns the matched code on success and 0 on a miss.
            return cd;
        }

        public int GenerateRandomNo()
        {
            int _min = 1000;
            int _max = 9999;
            byte[] bytes = new byte[4];
            _rdm.GetBytes(bytes);
            // The random unsigned value modulo 8999 falls in 0 to 8998, so the result lies between
            // 1000 and 9998; for example 20000 % 8999 = 2002 gives 3002.
            return _min + (int)(BitConverter.ToUInt32(bytes, 0) % (uint)(_max - _min));
        }
        private RandomNumberGenerator _rdm = RandomNumberGenerator.Create();
        public ActionResult Verify()
        {
            return View();
        }
        public ActionResult Change(string code)
        {
            if (Session["USR_CHNG"]==null)
            {
                return RedirectToAction("SendEmail", "Forget_Password");
            }
            return View();
        }

        public ActionResult change_password(string new_pass)
        {
            // Without a verified user nothing changes, and both paths end on the same redirect.
            if (Session["USR_CHNG"] != null)
            {
                var u = Session["USR_CHNG"].ToString();
                var dels = db.Codes.Where(c=> c.FK_username== u).ToList();
                foreach (var del in dels)
                {
                    db.Codes.Remove(del);
                }
                // Single throws if the user no longer exists.
                var usr = db.users.Where(c => c.username == u).Single();
                usr.password = Crypto.HashPassword(new_pass);
                db.SaveChanges();
                // Clearing the mark means a further change needs a newly verified code.
                Session["USR_CHNG"] = null;
            }
            
            return RedirectToAction("hot", "Default1");
        }


    }
}
