/*
 * Entity Framework context over the connection string named userModelEntities, exposing one DbSet
 * per entity type. Throwing UnintentionalCodeFirstException in OnModelCreating makes the model
 * come from the mapping metadata in that connection string rather than from Code First
 * conventions. Controllers create an instance and read, change and save rows through these sets,
 * such as users, Posts and Comments.
 */
namespace WebApplication5.Models
{
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    using System.ComponentModel.DataAnnotations.Schema;

    public partial class userModelEntities : DbContext
    {
        public userModelEntities()
            : base("name=userModelEntities")
        {
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            throw new UnintentionalCodeFirstException();
        }
    
        public virtual DbSet<user> users { get; set; }
        public virtual DbSet<Post> Posts { get; set; }
        public virtual DbSet<user_like> user_like { get; set; }
        public virtual DbSet<Comment> Comments { get; set; }
        public virtual DbSet<user_dislike> user_dislike { get; set; }
        public virtual DbSet<comment_dislike> comment_dislike { get; set; }
        public virtual DbSet<comment_like> comment_like { get; set; }
        public virtual DbSet<Code> Codes { get; set; }
    }
}
