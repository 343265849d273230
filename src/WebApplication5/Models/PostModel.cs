/*
 * View model carrying a list of Post rows for a view to show.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web;

namespace WebApplication5.Models
{
    public class postViewModel
    {
        public IList<Post> posts { get; set; }
    }
}
