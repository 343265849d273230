/*
 * Holds the sender, recipient, subject and body of one email message.
 */
using System.Web;

namespace WebApplication5.Models
{
    public class MailModel
    {
        public string From { get; set; }
        public string To { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
    }

    }
