// Stand-in for SQL Server: an EF6 provider that runs the site's queries on SQLite through Mono.Data.Sqlite.
// System.Data.SQLite.EF6 writes the SQL text and parameters; its native library is never loaded.
using System;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Infrastructure.DependencyResolution;
using Mono.Data.Sqlite;

namespace Stubs
{
    public class SqliteProviderServices : DbProviderServices
    {
        public static readonly SqliteProviderServices Instance = new SqliteProviderServices();

        static SqliteProviderServices()
        {
            SqliteFunction.RegisterFunction(typeof(CharIndex));
        }

        static DbProviderServices Sql
        {
            get { return DbConfiguration.DependencyResolver.GetService<DbProviderServices>("System.Data.SQLite.EF6"); }
        }

        protected override string GetDbProviderManifestToken(DbConnection connection)
        {
            // The token is fixed and the connection is never read, whereas SQL Server's provider
            // picks its token from the server's version.
            return "ISO8601";
        }

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken)
        {
            return Sql.GetProviderManifest(manifestToken);
        }

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
        {
            DbCommand source = Sql.CreateCommandDefinition(providerManifest, commandTree).CreateCommand();
            var command = new SqliteCommand(source.CommandText.Replace("last_rows_affected()", "changes()"));
            foreach (DbParameter p in source.Parameters)
            {
                var copy = command.CreateParameter();
                copy.ParameterName = p.ParameterName;
                copy.DbType = p.DbType;
                copy.Direction = p.Direction;
                copy.Value = p.Value;
                command.Parameters.Add(copy);
            }
            return CreateCommandDefinition(command);
        }

        // string.Contains is written as CHARINDEX(needle, haystack) > 0: the 1-based place of needle, or 0.
        [SqliteFunction(Name = "CHARINDEX", Arguments = 2, FuncType = FunctionType.Scalar)]
        class CharIndex : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                if (args[0] is DBNull || args[1] is DBNull) return DBNull.Value;
                // The match is ordinal and so case-sensitive, whereas SQL Server's CHARINDEX
                // follows the collation, which is often case-insensitive.
                return args[1].ToString().IndexOf(args[0].ToString(), StringComparison.Ordinal) + 1;
            }
        }
    }
}
