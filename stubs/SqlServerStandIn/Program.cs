// Stand-in for SQL Server: listens on a loopback port and answers the program's SqlClient over
// TDS, running its SQL on SQLite. Usage: SqlServerStandIn <port> <schema.sql> [rows.sql]
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace SqlServerStandIn
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Banco banco = new Banco();
            banco.Carregar(File.ReadAllText(args[1]));
            if (args.Length > 2)
                banco.Carregar(File.ReadAllText(args[2]));

            TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
            listener.Start();
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + args[0]);
            while (true)
            {
                TcpClient cliente = listener.AcceptTcpClient();
                Thread sessao = new Thread(() => new Sessao(cliente.GetStream(), banco).Atender());
                sessao.IsBackground = true;
                sessao.Start();
            }
        }
    }
}
