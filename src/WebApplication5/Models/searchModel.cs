/*
 * Holds the Post rows a search returns; same shape as postViewModel.
 */
using System.Collections.Generic;
using System.Web;

namespace WebApplication5.Models
{
    public class searchModel
    {
        public IList<Post> posts { get; set; }
    }
}
