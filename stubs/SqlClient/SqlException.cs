// Stand-in for SQL Server's client (System.Data.SqlClient) that translates to MariaDB through MySql.Data.
// This file: SqlException. The framework's one cannot be constructed, so this is the program's own class.
// Number keeps the SQL Server numbers the code checks: a command timeout (MySql.Data "Timeout expired", or
// MariaDB 1317 query interrupted / 3024 max execution time) and MariaDB's lock wait timeout 1205 -> -2;
// deadlock 1213 -> 1205; other errors keep MariaDB's number (0 when the client library gave none).
using System;
using System.Data.Common;
using System.Net.Sockets;
using MySql.Data.MySqlClient;

namespace System.Data.SqlClient
{
    [Serializable]
    public sealed class SqlException : DbException
    {
        readonly int number;

        internal SqlException(string message, int number, Exception inner) : base(message, inner)
        {
            this.number = number;
            HResult = unchecked((int)0x80131904);
        }

        public int Number { get { return number; } }
        public byte Class { get { return 16; } }
        public byte State { get { return 1; } }
        public int LineNumber { get { return 0; } }
        public string Procedure { get { return ""; } }
        public string Server { get { return ""; } }

        /// <summary>Wraps what MySql.Data threw; anything else is returned unchanged.</summary>
        internal static Exception From(Exception e)
        {
            if (e is SqlException) return e;
            MySqlException m = e as MySqlException;
            bool timeout = false;
            for (Exception x = e; x != null; x = x.InnerException)
            {
                SocketException s = x as SocketException;
                // Under Mono the socket read timeout MySql.Data uses shows as WouldBlock rather than TimedOut.
                if (x is TimeoutException || (s != null && (s.SocketErrorCode == SocketError.TimedOut || s.SocketErrorCode == SocketError.WouldBlock))
                    || (x.Message != null && x.Message.IndexOf("Timeout expired", StringComparison.OrdinalIgnoreCase) >= 0))
                    timeout = true;
            }
            if (m == null && !timeout) return e;
            int n = m != null ? m.Number : 0;
            if (timeout || n == 1317 || n == 3024 || n == 1969 || n == 1205) n = -2;
            else if (n == 1213) n = 1205;
            return new SqlException(e.Message, n, e);
        }
    }
}
