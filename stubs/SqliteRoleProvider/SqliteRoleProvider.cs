// A stand-in for ASP.NET's SqlRoleProvider, whose SQL Server can't be had here: it keeps the role
// names in a SQLite database through Mono.Data.Sqlite. Only the members the site calls work.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Web.Security;
using Mono.Data.Sqlite;

namespace Stubs
{
    /// <summary>
    /// A role provider that stores role names in the table Roles of a SQLite database.
    /// </summary>
    public class SqliteRoleProvider : RoleProvider
    {
        private string connectionString;

        public override void Initialize(string name, NameValueCollection config)
        {
            base.Initialize(name, config);
            connectionString = ConfigurationManager.ConnectionStrings[config["connectionStringName"]].ConnectionString;

            // |DataDirectory| in the connection string stands for this folder (App_Data in a site).
            var folder = AppDomain.CurrentDomain.GetData("DataDirectory") as string;
            if (folder != null)
            {
                Directory.CreateDirectory(folder);
            }
            using (var connection = Open())
            using (var command = new SqliteCommand("CREATE TABLE IF NOT EXISTS Roles (Name TEXT PRIMARY KEY)", connection))
            {
                command.ExecuteNonQuery();
            }
        }

        public override string[] GetAllRoles()
        {
            var roles = new List<string>();
            using (var connection = Open())
            using (var command = new SqliteCommand("SELECT Name FROM Roles ORDER BY rowid", connection))
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    roles.Add(reader.GetString(0));
                }
            }
            return roles.ToArray();
        }

        /// <summary>
        /// Unlike SqlRoleProvider, which checks the name and throws a ProviderException for a role
        /// that already exists, this stub checks nothing, and a duplicate name fails on the table's
        /// primary key with SQLite's own exception.
        /// </summary>
        public override void CreateRole(string roleName)
        {
            using (var connection = Open())
            using (var command = new SqliteCommand("INSERT INTO Roles (Name) VALUES (@name)", connection))
            {
                command.Parameters.AddWithValue("@name", roleName);
                command.ExecuteNonQuery();
            }
        }

        private SqliteConnection Open()
        {
            var connection = new SqliteConnection(connectionString);
            connection.Open();
            return connection;
        }

        /// <summary>
        /// ApplicationName and every override below throw NotSupportedException, whereas
        /// SqlRoleProvider serves them from its database.
        /// </summary>
        public override string ApplicationName
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        public override void AddUsersToRoles(string[] usernames, string[] roleNames) { throw new NotSupportedException(); }
        public override bool DeleteRole(string roleName, bool throwOnPopulatedRole) { throw new NotSupportedException(); }
        public override string[] FindUsersInRole(string roleName, string usernameToMatch) { throw new NotSupportedException(); }
        public override string[] GetRolesForUser(string username) { throw new NotSupportedException(); }
        public override string[] GetUsersInRole(string roleName) { throw new NotSupportedException(); }
        public override bool IsUserInRole(string username, string roleName) { throw new NotSupportedException(); }
        public override void RemoveUsersFromRoles(string[] usernames, string[] roleNames) { throw new NotSupportedException(); }
        public override bool RoleExists(string roleName) { throw new NotSupportedException(); }
    }
}
