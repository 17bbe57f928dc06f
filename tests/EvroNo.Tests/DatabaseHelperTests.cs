/*
 * Checks that DatabaseHelper binds its trailing values to the @names in the SQL, in the order the
 * names first appear. It runs against a throwaway SQLite file in the temp folder.
 */
using System;
using System.IO;
using EvroNo.Common.Helpers;
using Mono.Data.Sqlite;
using Xunit;

namespace EvroNo.Tests
{
    public class DatabaseHelperTests
    {
        [Fact]
        public void ValuesAreBoundInOrderToTheNamesOfTheSql()
        {
            // A fresh GUID file name keeps separate runs from sharing or clashing over one
            // database.
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
            var connectionString = "Data Source=" + file;
            var factory = SqliteFactory.Instance;
            try
            {
                DatabaseHelper.ExecuteNonQuery(factory, connectionString, "CREATE TABLE Item (Name TEXT, Number INTEGER)");
                var inserted = DatabaseHelper.ExecuteNonQuery(factory, connectionString, "INSERT INTO Item VALUES (@name, @number)", "a", 2);
                DatabaseHelper.ExecuteNonQuery(factory, connectionString, "INSERT INTO Item VALUES (@name, @number)", "b", 5);

                // ExecuteNonQuery returns the number of rows the statement affected: one per
                // insert.
                Assert.Equal(1, inserted);
                Assert.Equal(5L, DatabaseHelper.ExecuteScalar(factory, connectionString, "SELECT Number FROM Item WHERE Name = @name AND Number > @minimum", "b", 1));
                // @minimum appears twice but gets one value, so a repeated name takes a single
                // value. Both rows (2 and 5) match, and SQLite returns COUNT as a long, hence 2L.
                Assert.Equal(2L, DatabaseHelper.ExecuteScalar(factory, connectionString, "SELECT COUNT(*) FROM Item WHERE Number >= @minimum OR Number = @minimum", 2));
                // With no matching row, ExecuteScalar gives null rather than a database null
                // marker.
                Assert.Null(DatabaseHelper.ExecuteScalar(factory, connectionString, "SELECT Name FROM Item WHERE Name = @name", "c"));
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
