// Stand-in for SQL Server: speaks TDS 7.4 (no encryption) to System.Data.SqlClient on 127.0.0.1:<port> and hands
// every call to MariaDB through MySqlConnector, one MariaDB connection per client connection (see README.md).
// Usage: mono SqlServer.exe <port> [MariaDB connection string]      (TDS_TRACE=1 logs each request)
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace SqlServerStandIn
{
    static class Program
    {
        public const string DefaultMariaDb = "Server=127.0.0.1;Port=3306;User ID=pms;Password=pms;Database=pms;"
            + "AllowUserVariables=true;GuidFormat=None;SslMode=None;Pooling=false;CharacterSet=utf8mb4";

        static int Main(string[] args)
        {
            if (args.Length < 1 || !int.TryParse(args[0], out int port))
            {
                Console.Error.WriteLine("usage: SqlServer.exe <port> [MariaDB connection string]");
                return 2;
            }
            string mariaDb = args.Length > 1 ? args[1] : DefaultMariaDb;
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine($"SQL Server stand-in listening on 127.0.0.1:{port}");
            while (true)
            {
                var client = listener.AcceptTcpClient();
                new Thread(() => new Session(client, mariaDb).Run()) { IsBackground = true }.Start();
            }
        }
    }
}
