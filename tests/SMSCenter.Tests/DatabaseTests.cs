extern alias app;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using MySql.Data.MySqlClient;
using SMSCenter.DatabaseBlock;
using Xunit;
using SqlBulkCopy = app::System.Data.SqlClient.SqlBulkCopy;
using SqlConnection = app::System.Data.SqlClient.SqlConnection;
using SqlException = app::System.Data.SqlClient.SqlException;
using SqlParameter = app::System.Data.SqlClient.SqlParameter;

namespace SMSCenter.Tests
{
    /// <summary>
    /// Creates the database shimtest with the tables and procedures the tests use, dropping and
    /// recreating them so every run starts from the same rows. Needs the MariaDB of db/start.sh.
    /// </summary>
    public sealed class DatabaseFixture
    {
        public const string ConnectionString = "Data Source=127.0.0.1,3307;Initial Catalog=shimtest;User ID=smscenter;Password=smscenter";

        private static readonly string[] Setup =
        {
            "CREATE DATABASE IF NOT EXISTS shimtest",
            "USE shimtest",
            "DROP TABLE IF EXISTS Typed, UserSettingsOTP, IncomingMessages, Bulk",
            @"CREATE TABLE IF NOT EXISTS Typed (Id INT NOT NULL AUTO_INCREMENT PRIMARY KEY, Big BIGINT, Flag TINYINT(1), Amount DECIMAL(10,2),
                Created DATETIME, Name VARCHAR(50), Uid CHAR(36), Data VARBINARY(20))",
            @"INSERT INTO Typed (Big, Flag, Amount, Created, Name, Uid, Data) VALUES
                (5000000000, 1, 12.34, '2024-05-06 07:08:09', 'Ayşe', '3f2504e0-4f89-11d3-9a0c-0305e82c3301', 0x010203),
                (NULL, 0, NULL, NULL, NULL, NULL, NULL)",
            @"CREATE TABLE IF NOT EXISTS UserSettingsOTP (UserId INT NOT NULL PRIMARY KEY, ServiceUrl VARCHAR(255), Username VARCHAR(50),
                Password VARCHAR(50), Sender VARCHAR(50))",
            @"CREATE TABLE IF NOT EXISTS IncomingMessages (MessageId INT NOT NULL AUTO_INCREMENT PRIMARY KEY, SenderAddress VARCHAR(50), CreateDate DATETIME)",
            @"INSERT INTO IncomingMessages (SenderAddress, CreateDate) VALUES ('905551', UTC_TIMESTAMP()),
                ('905551', UTC_TIMESTAMP() - INTERVAL 1 DAY), ('905551', UTC_TIMESTAMP() - INTERVAL 20 DAY), ('905552', UTC_TIMESTAMP())",
            @"CREATE TABLE IF NOT EXISTS Bulk (Id INT NOT NULL AUTO_INCREMENT PRIMARY KEY, MessageId INT, Address VARCHAR(10), Text VARCHAR(100), Created DATETIME)",
            "DROP PROCEDURE IF EXISTS ProcIO",
            @"CREATE PROCEDURE ProcIO(IN p_A INT, OUT p_B INT, INOUT p_C VARCHAR(20), OUT p_D DECIMAL(10,2), OUT p_T DATETIME, IN p_Missing INT,
                OUT p_RETURN_VALUE INT)
              BEGIN
                SET p_B = p_A * 2, p_C = CONCAT(IFNULL(p_C, '?'), '!', IFNULL(p_Missing, -1)), p_D = 3.25, p_T = '2023-01-02 03:04:05',
                    p_RETURN_VALUE = 19;
                SELECT p_A AS A;
              END",
            "DROP PROCEDURE IF EXISTS TwoSets",
            @"CREATE PROCEDURE TwoSets(IN p_MinId INT)
              BEGIN
                SELECT * FROM Typed WHERE Id >= p_MinId ORDER BY Id;
                SELECT COUNT(*) AS Cnt, 'x' AS Lit FROM Typed;
              END",
        };

        public Database Db { get; }

        public DatabaseFixture()
        {
            // The stand-in SqlConnection's static constructor teaches MySql.Data MariaDB's "utf8mb3";
            // without it the first statement below fails with a NullReferenceException.
            RuntimeHelpers.RunClassConstructor(typeof(SqlConnection).TypeHandle);
            using (MySqlConnection connection = new MySqlConnection("Server=127.0.0.1;Port=3307;User Id=smscenter;Password=smscenter;SslMode=None;CharSet=utf8mb4"))
            {
                connection.Open();
                foreach (string sql in Setup)
                {
                    using (MySqlCommand command = new MySqlCommand(sql, connection))
                    {
                        try
                        {
                            command.ExecuteNonQuery();
                        }
                        catch (Exception e)
                        {
                            throw new InvalidOperationException("fixture SQL failed: " + sql, e);
                        }
                    }
                }
            }
            Db = new Database("test", ConnectionString, new Dictionary<string, string>());
        }
    }

    /// <summary>
    /// The program's Database class over the SqlClient stand-in (stubs/SqlClient) and MariaDB.
    /// Not in the "system" collection: nothing here needs the program started.
    /// </summary>
    public class DatabaseTests : IClassFixture<DatabaseFixture>
    {
        private readonly Database db;

        public DatabaseTests(DatabaseFixture fixture)
        {
            db = fixture.Db;
        }

        private static SqlParameter P(string name, object value)
        {
            return new SqlParameter(name, value ?? DBNull.Value);
        }

        [Fact]
        public void StoredProcedureFillsOutputInputOutputAndReturnValueIgnoresUndeclaredAndNullsMissing()
        {
            var b = P("@B", null);
            b.SqlDbType = SqlDbType.Int;
            b.Direction = ParameterDirection.Output;
            var c = P("@C", "hi");
            c.Direction = ParameterDirection.InputOutput;
            var d = P("@D", null);
            d.SqlDbType = SqlDbType.Decimal;
            d.Scale = 2;
            d.Direction = ParameterDirection.Output;
            var t = P("@T", null);
            t.SqlDbType = SqlDbType.DateTime;
            t.Direction = ParameterDirection.Output;
            var ret = P("@RETURN_VALUE", null);
            ret.SqlDbType = SqlDbType.Int;
            ret.Direction = ParameterDirection.ReturnValue;

            object first = db.ExecuteScalar("[shimtest].[dbo].[ProcIO]", CommandType.StoredProcedure,
                P("@a", 21), b, c, d, t, ret, P("@NotDeclared", 5));

            Assert.Equal(21, Assert.IsType<int>(first));
            Assert.Equal(42, Assert.IsType<int>(b.Value));
            // "hi" went in and came back changed; @Missing was not sent, so the procedure saw NULL (-1).
            Assert.Equal("hi!-1", c.Value);
            Assert.Equal(3.25m, Assert.IsType<decimal>(d.Value));
            Assert.Equal(new DateTime(2023, 1, 2, 3, 4, 5), Assert.IsType<DateTime>(t.Value));
            Assert.Equal(19, Convert.ToInt32(ret.Value));
        }

        [Fact]
        public void ReaderGivesTheClrTypesTheCodeCastsToOverTwoResultSets()
        {
            bool read = false;
            db.ExecuteReader("TwoSets", CommandType.StoredProcedure, CommandBehavior.Default, new[] { P("@MinId", 1) }, dr =>
            {
                Assert.True(dr.Read());
                Assert.Equal(1, (int)dr["Id"]);
                Assert.Equal(5000000000L, (long)dr["Big"]);
                Assert.True((bool)dr["Flag"]);
                Assert.Equal(12.34m, (decimal)dr["Amount"]);
                Assert.Equal(new DateTime(2024, 5, 6, 7, 8, 9), (DateTime)dr["Created"]);
                Assert.Equal("Ayşe", (string)dr["Name"]);
                Assert.Equal(new Guid("3f2504e0-4f89-11d3-9a0c-0305e82c3301"), (Guid)dr["Uid"]);
                Assert.Equal(new byte[] { 1, 2, 3 }, (byte[])dr["Data"]);

                Assert.True(dr.Read());
                Assert.False((bool)dr["Flag"]);
                Assert.Equal(DBNull.Value, dr["Amount"]);
                Assert.True(dr.IsDBNull(dr.GetOrdinal("Uid")));
                Assert.False(dr.Read());

                Assert.True(dr.NextResult());
                Assert.True(dr.Read());
                // COUNT(*) is cast to int by the code, as SQL Server gives it.
                Assert.Equal(2, (int)dr["Cnt"]);
                Assert.Equal("x", (string)dr["Lit"]);
                Assert.False(dr.NextResult());
                read = true;
            });
            Assert.True(read);
        }

        [Fact]
        public void TheCodesOwnTSqlRunsTopNolockUpsertAndDateAdd()
        {
            // src/Users/Configs/UserSettingsProvider.cs, UpdateUserSettingsOTP, run twice: the first
            // run inserts the row, the second one only updates it.
            for (int round = 0; round < 2; round++)
            {
                int result = db.ExecuteNonQuery
                     (@"DECLARE @C int
                        SELECT @C = COUNT(0) from UserSettingsOTP WHERE UserId=@UserId 
                        IF(@C = 0)
                        BEGIN
                            INSERT INTO UserSettingsOTP ([UserId])
                            VALUES(@UserId)
                        END
                        
                        UPDATE 
                            UserSettingsOTP 
                        SET 
                            ServiceUrl=@ServiceUrl, Username=@Username, 
                            Password=@Password, Sender=@Sender
                        WHERE UserId=@UserId
                      ",
                        CommandType.Text,
                        P("@ServiceUrl", "http://otp/" + round),
                        P("@Username", "user" + round),
                        P("@Password", "pass" + round),
                        P("@Sender", "SENDER"),
                        P("@UserId", 77));
                // As in SQL Server: 2 (insert + update), then 1; the SELECT @C = ... adds no rows.
                Assert.Equal(2 - round, result);
                Assert.Equal(1, (int)db.ExecuteScalar("SELECT COUNT(0) FROM UserSettingsOTP WHERE UserId=@UserId", CommandType.Text, P("@UserId", 77)));

                // GetUserSettingsOTP, with the casts of getSettingsOTPFromReader.
                string url = null, username = null;
                int userId = 0;
                db.ExecuteReader
                    (@"SELECT top 1 * FROM UserSettingsOTP (nolock) WHERE UserId=@UserId",
                        CommandType.Text,
                        CommandBehavior.Default,
                        new[] { P("@UserId", 77) },
                        (_reader) =>
                        {
                            if (_reader.Read())
                            {
                                userId = (int)_reader["UserId"];
                                url = (string)_reader["ServiceUrl"];
                                username = (string)_reader["Username"];
                            }
                        });
                Assert.Equal(77, userId);
                Assert.Equal("http://otp/" + round, url);
                Assert.Equal("user" + round, username);
            }

            // src/Users/PermissionDb/PermissionDbProvider.cs: two of 905551's three messages are
            // from the last 10 days (UTC).
            int _cntSender = (int)db.ExecuteScalar("SELECT COUNT(0) FROM IncomingMessages WHERE SenderAddress=@SenderAddress and createdate > DATEADD(day,-10,getutcdate())", CommandType.Text,
             P("@SenderAddress", "905551"));
            Assert.Equal(2, _cntSender);
        }

        [Fact]
        public void BulkCopyWritesRowsThroughColumnMappings()
        {
            DataTable table = new DataTable("Bulk");
            table.Columns.Add("MessageId", typeof(int));
            table.Columns.Add("MobileAddress", typeof(string));
            table.Columns.Add("Text", typeof(string));
            table.Columns.Add("When", typeof(DateTime));
            for (int i = 0; i < 1500; i++)
            {
                table.Rows.Add(i, "9055" + i, i % 3 == 0 ? null : "t" + i, new DateTime(2024, 1, 1).AddMinutes(i));
            }

            using (SqlBulkCopy bulk = new SqlBulkCopy(db.ConnectionString))
            {
                bulk.DestinationTableName = "dbo.Bulk";
                bulk.BatchSize = 1000;
                bulk.ColumnMappings.Add("MessageId", "MessageId");
                bulk.ColumnMappings.Add("MobileAddress", "Address");
                bulk.ColumnMappings.Add(2, "Text");
                bulk.ColumnMappings.Add("When", 4);
                bulk.WriteToServer(table);
            }

            Assert.Equal(1500, (int)db.ExecuteScalar("SELECT COUNT(0) FROM [dbo].[Bulk]", CommandType.Text));
            Assert.Equal(500, (int)db.ExecuteScalar("SELECT COUNT(0) FROM Bulk WHERE Text IS NULL", CommandType.Text));
            DataTable row = db.ExecuteDataTable("SELECT Address, Text, Created FROM Bulk WHERE MessageId=@MessageId", CommandType.Text, P("@MessageId", 1234));
            Assert.Equal(1, row.Rows.Count);
            Assert.Equal("90551234", row.Rows[0]["Address"]);
            Assert.Equal("t1234", row.Rows[0]["Text"]);
            Assert.Equal(new DateTime(2024, 1, 1).AddMinutes(1234), row.Rows[0]["Created"]);
        }

        [Fact]
        public void CommandTimeoutSurfacesAsSqlExceptionNumberMinus2()
        {
            Stopwatch watch = Stopwatch.StartNew();
            SqlException e = Assert.Throws<SqlException>(() => db.ExecuteNonQueryTimeoutless("SELECT SLEEP(5)", CommandType.Text, null, 1));
            Assert.Equal(-2, e.Number);
            Assert.True(watch.Elapsed.TotalSeconds < 4.5, "took " + watch.Elapsed);
        }
    }
}
