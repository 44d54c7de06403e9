// Stand-in for SQL Server: runs the SQL that arrives over TDS on an in-memory SQLite database,
// and records the calls to stored procedures, whose bodies live on the real server.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    public enum Tipo { Int, BigInt, Float, DateTime, NVarChar }

    public class Resultado
    {
        public string[] Nomes;
        public Tipo[] Tipos;
        public List<object[]> Linhas = new List<object[]>();
    }

    public class Banco
    {
        private static readonly Regex DateAdd = new Regex(@"\bdateadd\s*\(", RegexOptions.IgnoreCase);
        private static readonly Regex Data = new Regex(@"^\d{4}-\d{2}-\d{2}( \d{2}:\d{2}(:\d{2}(\.\d+)?)?)?$");
        private readonly SqliteConnection sqlite = new SqliteConnection("Data Source=:memory:");
        private int chamada = 0;

        public Banco()
        {
            sqlite.Open();
            Carregar("create table chamadas (chamada int, bd nvarchar(128), procedimento nvarchar(128), " +
                     "parametro nvarchar(128), valor nvarchar(4000), hora datetime)");
        }

        /// <summary>Runs a file of SQLite statements as it is (the schema, or rows to load).</summary>
        public void Carregar(string sql)
        {
            lock (this)
            {
                SqliteCommand cmd = sqlite.CreateCommand();
                cmd.CommandText = sql;
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Runs a batch, parameters bound by name whatever their case; gives each result set and
        /// the rows that insert, update and delete touched (-1 when none of those ran).
        /// </summary>
        public List<Resultado> Executar(string sql, List<KeyValuePair<string, object>> parametros, out int registos)
        {
            List<Resultado> resultados = new List<Resultado>();
            lock (this)
            {
                SqliteCommand cmd = sqlite.CreateCommand();
                cmd.CommandText = Reescrever(sql);
                foreach (KeyValuePair<string, object> p in parametros)
                    cmd.Parameters.AddWithValue(p.Key.ToLowerInvariant(), Sqlite(p.Value));
                using (SqliteDataReader rs = cmd.ExecuteReader())
                {
                    do
                    {
                        if (rs.FieldCount == 0)
                            continue;
                        Resultado r = new Resultado();
                        r.Nomes = Enumerable.Range(0, rs.FieldCount).Select(rs.GetName).ToArray();
                        while (rs.Read())
                        {
                            object[] linha = new object[rs.FieldCount];
                            rs.GetValues(linha);
                            r.Linhas.Add(linha);
                        }
                        r.Tipos = Enumerable.Range(0, rs.FieldCount).Select(i => TipoDe(r, i)).ToArray();
                        resultados.Add(r);
                    } while (rs.NextResult());
                    registos = rs.RecordsAffected;
                }
            }
            return resultados;
        }

        /// <summary>Records a call to a stored procedure, one row a parameter, and prints it.</summary>
        public void Registar(string bd, string procedimento, List<KeyValuePair<string, object>> parametros)
        {
            // A procedure call is only recorded and its body never runs, unlike SQL Server, which
            // executes the procedure.
            lock (this)
            {
                chamada++;
                string hora = Sqlite(DateTime.Now).ToString();
                List<KeyValuePair<string, object>> linhas = parametros.Count > 0 ? parametros
                    : new List<KeyValuePair<string, object>> { new KeyValuePair<string, object>(null, null) };
                foreach (KeyValuePair<string, object> p in linhas)
                {
                    SqliteCommand cmd = sqlite.CreateCommand();
                    cmd.CommandText = "insert into chamadas values ($chamada, $bd, $procedimento, $parametro, $valor, $hora)";
                    cmd.Parameters.AddWithValue("$chamada", chamada);
                    cmd.Parameters.AddWithValue("$bd", bd);
                    cmd.Parameters.AddWithValue("$procedimento", procedimento);
                    cmd.Parameters.AddWithValue("$parametro", (object)p.Key ?? DBNull.Value);
                    cmd.Parameters.AddWithValue("$valor", p.Value == null ? DBNull.Value : Convert.ToString(Sqlite(p.Value), CultureInfo.InvariantCulture));
                    cmd.Parameters.AddWithValue("$hora", hora);
                    cmd.ExecuteNonQuery();
                }
                Console.WriteLine("{0} {1}.{2} {3}", hora, bd, procedimento,
                    string.Join(", ", parametros.Select(p => p.Key + "=" + Convert.ToString(Sqlite(p.Value), CultureInfo.InvariantCulture))));
            }
        }

        /// <summary>Rewrites what SQLite lacks: three-part names, dateadd(hh, n, d), parameter case.</summary>
        private static string Reescrever(string sql)
        {
            // Database and schema parts are dropped, so a table named under any database resolves
            // to the one SQLite table of that name, unlike SQL Server, which keeps databases
            // apart.
            sql = Regex.Replace(sql, @"(?:\[?[A-Za-z_]\w*\]?\.){2}(\[?[A-Za-z_]\w*\]?)", "$1");
            Match m;
            int inicio = 0;
            while ((m = DateAdd.Match(sql, inicio)).Success)
            {
                int nivel = 0, fim = m.Index + m.Length - 1;
                List<int> virgulas = new List<int>();
                for (; fim < sql.Length; fim++)
                {
                    if (sql[fim] == '(') nivel++;
                    else if (sql[fim] == ')' && --nivel == 0) break;
                    else if (sql[fim] == ',' && nivel == 1) virgulas.Add(fim);
                }
                inicio = m.Index + m.Length;
                if (virgulas.Count != 2 || fim == sql.Length)
                    continue;
                string parte = sql.Substring(inicio, virgulas[0] - inicio).Trim().ToLowerInvariant();
                if (parte != "hh" && parte != "hour")
                    continue;
                string n = sql.Substring(virgulas[0] + 1, virgulas[1] - virgulas[0] - 1);
                string d = sql.Substring(virgulas[1] + 1, fim - virgulas[1] - 1);
                sql = sql.Substring(0, m.Index) + "datetime(" + d + ", (" + n + ") || ' hours')" + sql.Substring(fim + 1);
            }
            return Regex.Replace(Apelidos(sql), @"@\w+", p => p.Value.ToLowerInvariant());
        }

        // SQL Server orders by the name of a column of the select list; SQLite only by an alias,
        // so each a.b column of the outer select list gets "as b".
        private static string Apelidos(string sql)
        {
            Match select = Regex.Match(sql, @"^\s*select\s", RegexOptions.IgnoreCase);
            if (!select.Success)
                return sql;
            Regex from = new Regex(@"\Gfrom\s", RegexOptions.IgnoreCase);
            StringBuilder novo = new StringBuilder(select.Value);
            int nivel = 0, inicio = select.Length;
            for (int i = inicio; i < sql.Length; i++)
            {
                if (sql[i] == '(') nivel++;
                else if (sql[i] == ')') nivel--;
                bool fim = nivel == 0 && char.IsWhiteSpace(sql[i - 1]) && from.IsMatch(sql, i);
                if (nivel == 0 && (sql[i] == ',' || fim))
                {
                    novo.Append(Regex.Replace(sql.Substring(inicio, i - inicio), @"^\s*\[?\w+\]?\.\[?(\w+)\]?\s*$", "$0 as $1 "));
                    if (fim)
                        return novo.Append(sql.Substring(i)).ToString();
                    novo.Append(',');
                    inicio = i + 1;
                }
            }
            return sql;
        }

        // SQLite keeps dates as text, in the form its own date functions give.
        private static object Sqlite(object valor)
        {
            if (valor is DateTime)
                return ((DateTime)valor).ToString(((DateTime)valor).Millisecond == 0 ? "yyyy-MM-dd HH:mm:ss" : "yyyy-MM-dd HH:mm:ss.fff");
            return valor ?? DBNull.Value;
        }

        // SQLite has no column types of its own for expressions, so the values decide.
        private static Tipo TipoDe(Resultado r, int coluna)
        {
            List<object> valores = r.Linhas.Select(l => l[coluna]).Where(v => v != DBNull.Value).ToList();
            // Types come from the values, not from declared columns as in SQL Server: an empty or
            // all-null column is reported as NVarChar, and a bigint column holding only small
            // numbers as Int.
            if (valores.Count > 0 && valores.All(v => v is long))
                return valores.All(v => (long)v >= int.MinValue && (long)v <= int.MaxValue) ? Tipo.Int : Tipo.BigInt;
            if (valores.Count > 0 && valores.All(v => v is long || v is double))
                return Tipo.Float;
            if (valores.Count > 0 && valores.All(v => v is string && Data.IsMatch((string)v)))
                return Tipo.DateTime;
            return Tipo.NVarChar;
        }
    }
}
