// Stand-in for SQL Server: the TDS 7.4 side of one client connection. PRELOGIN says encryption is
// not supported, LOGIN7 accepts any login, SQL batches and sp_executesql run on Banco, and RPCs
// to named procedures are recorded there.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace SqlServerStandIn
{
    public class Sessao
    {
        private static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        private const byte Done = 0xFD, DoneProc = 0xFE, DoneInProc = 0xFF;
        private const ushort DoneMore = 0x01, DoneErro = 0x02, DoneCount = 0x10, DoneAttn = 0x20;

        private readonly Stream stream;
        private readonly Banco banco;
        private string bd = "master";
        private int tamanhoPacote = 4096;

        public Sessao(Stream stream, Banco banco)
        {
            this.stream = stream;
            this.banco = banco;
        }

        public void Atender()
        {
            try
            {
                byte tipo;
                byte[] mensagem;
                while ((mensagem = Ler(out tipo)) != null)
                {
                    Resposta r = new Resposta();
                    switch (tipo)
                    {
                        case 0x12: PreLogin(r); break;
                        // This stub accepts any login and keeps whatever database name the client
                        // sends. SQL Server checks the credentials and refuses a database that
                        // does not exist.
                        case 0x10: Login(new Leitor(mensagem), r); break;
                        case 0x01: Batch(new Leitor(mensagem), r); break;
                        case 0x03: Rpc(new Leitor(mensagem), r); break;
                        case 0x06: r.Done(Done, DoneAttn, 0); break;
                        default: continue;
                    }
                    Enviar(r.ToArray());
                }
            }
            catch (IOException)
            {
            }
            finally
            {
                stream.Dispose();
            }
        }

        // A message is the payload of packets up to the one whose status has end-of-message set.
        private byte[] Ler(out byte tipo)
        {
            MemoryStream mensagem = new MemoryStream();
            byte[] cabecalho = new byte[8];
            tipo = 0;
            while (true)
            {
                if (stream.ReadAtLeast(cabecalho, 8, false) < 8)
                    return null;
                tipo = cabecalho[0];
                byte[] dados = new byte[((cabecalho[2] << 8) | cabecalho[3]) - 8];
                stream.ReadExactly(dados);
                mensagem.Write(dados);
                if ((cabecalho[1] & 0x01) != 0)
                    return mensagem.ToArray();
            }
        }

        private void Enviar(byte[] dados)
        {
            int maximo = tamanhoPacote - 8, enviado = 0;
            byte numero = 1;
            do
            {
                int n = Math.Min(maximo, dados.Length - enviado);
                bool ultimo = enviado + n == dados.Length;
                stream.Write(new byte[] { 0x04, (byte)(ultimo ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 0, numero++, 0 });
                stream.Write(dados, enviado, n);
                enviado += n;
            } while (enviado < dados.Length);
            stream.Flush();
        }

        private void PreLogin(Resposta r)
        {
            // VERSION, ENCRYPTION (not supported), INSTOPT, THREADID, MARS; then the terminator.
            byte[][] opcoes = { new byte[] { 16, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[4], new byte[] { 0 } };
            int deslocamento = opcoes.Length * 5 + 1;
            for (int i = 0; i < opcoes.Length; i++)
            {
                r.W.Write(new byte[] { (byte)i, (byte)(deslocamento >> 8), (byte)deslocamento, 0, (byte)opcoes[i].Length });
                deslocamento += opcoes[i].Length;
            }
            r.W.Write((byte)0xFF);
            foreach (byte[] opcao in opcoes)
                r.W.Write(opcao);
        }

        private void Login(Leitor l, Resposta r)
        {
            l.Posicao = 8;
            int pedido = (int)l.U32();
            l.Posicao = 68;
            int ibDatabase = l.U16(), cchDatabase = l.U16();
            l.Posicao = ibDatabase;
            if (cchDatabase > 0)
                bd = l.Texto(cchDatabase);
            tamanhoPacote = pedido >= 512 && pedido <= 32767 ? pedido : 4096;

            r.EnvChange(1, Resposta.BVarchar(bd), Resposta.BVarchar("master"));
            r.EnvChange(7, new byte[] { 5 }.Concat(Collation), new byte[] { 0 });
            r.EnvChange(4, Resposta.BVarchar(tamanhoPacote.ToString()), Resposta.BVarchar("4096"));
            MemoryStream ack = new MemoryStream();
            ack.WriteByte(1);
            ack.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            ack.Write(Resposta.BVarchar("SQL Server stand-in"));
            ack.Write(new byte[] { 16, 0, 0x07, 0xD0 });
            r.Token(0xAD, ack.ToArray());
            r.Done(Done, 0, 0);
        }

        private void Batch(Leitor l, Resposta r)
        {
            l.Posicao = (int)l.U32();
            Executar(l.Texto((l.Dados.Length - l.Posicao) / 2), new List<KeyValuePair<string, object>>(), r, false);
        }

        private void Rpc(Leitor l, Resposta r)
        {
            l.Posicao = (int)l.U32();
            int tamanhoNome = l.U16();
            string nome = tamanhoNome == 0xFFFF ? (l.U16() == 10 ? "sp_executesql" : "?") : l.Texto(tamanhoNome);
            l.U16();
            List<KeyValuePair<string, object>> parametros = new List<KeyValuePair<string, object>>();
            try
            {
                while (l.Posicao < l.Dados.Length)
                {
                    string parametro = l.Texto(l.U8());
                    l.U8();
                    parametros.Add(new KeyValuePair<string, object>(parametro, l.Valor()));
                }
            }
            catch (NotSupportedException e)
            {
                r.Erro(e.Message);
                r.Done(DoneProc, DoneErro, 0);
                return;
            }
            if (nome.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
            {
                Executar((string)parametros[0].Value, parametros.GetRange(2, parametros.Count - 2), r, true);
                return;
            }
            // Calls to named procedures are only stored in Banco and answered with return status
            // 0. SQL Server would run the procedure.
            banco.Registar(bd, nome, parametros);
            r.ReturnStatus();
            r.Done(DoneProc, 0, 0);
        }

        private void Executar(string sql, List<KeyValuePair<string, object>> parametros, Resposta r, bool rpc)
        {
            byte done = rpc ? DoneInProc : Done;
            List<Resultado> resultados;
            int registos;
            try
            {
                resultados = banco.Executar(sql, parametros, out registos);
            }
            catch (Exception e)
            {
                r.Erro(e.Message);
                r.Done(rpc ? DoneProc : Done, DoneErro, 0);
                return;
            }
            foreach (Resultado resultado in resultados)
            {
                r.Colunas(resultado);
                foreach (object[] linha in resultado.Linhas)
                    r.Linha(resultado, linha);
                r.Done(done, DoneMore | DoneCount, resultado.Linhas.Count, 0xC1);
            }
            ushort contagem = registos >= 0 ? DoneCount : (ushort)0;
            if (!rpc)
            {
                r.Done(Done, contagem, Math.Max(registos, 0));
                return;
            }
            r.Done(DoneInProc, (ushort)(DoneMore | contagem), Math.Max(registos, 0));
            r.ReturnStatus();
            r.Done(DoneProc, 0, 0);
        }

        /// <summary>Reads the little-endian fields of a client message.</summary>
        private class Leitor
        {
            public readonly byte[] Dados;
            public int Posicao;

            public Leitor(byte[] dados) { Dados = dados; }

            public byte U8() { return Dados[Posicao++]; }
            public ushort U16() { Posicao += 2; return BitConverter.ToUInt16(Dados, Posicao - 2); }
            public uint U32() { Posicao += 4; return BitConverter.ToUInt32(Dados, Posicao - 4); }
            public byte[] Bytes(int n) { Posicao += n; return Dados.AsSpan(Posicao - n, n).ToArray(); }
            public string Texto(int caracteres) { return Encoding.Unicode.GetString(Bytes(caracteres * 2)); }

            /// <summary>An RPC parameter: its TYPE_INFO, then its value; null for NULL.</summary>
            public object Valor()
            {
                byte tipo = U8();
                switch (tipo)
                {
                    case 0x26: case 0x68: case 0x6D: case 0x6F:
                        U8();
                        int n = U8();
                        if (n == 0)
                            return null;
                        byte[] b = Bytes(n);
                        if (tipo == 0x26)
                            return n == 1 ? b[0] : n == 2 ? BitConverter.ToInt16(b) : n == 4 ? BitConverter.ToInt32(b) : BitConverter.ToInt64(b);
                        if (tipo == 0x68)
                            return b[0] != 0 ? 1L : 0L;
                        if (tipo == 0x6D)
                            return n == 4 ? BitConverter.ToSingle(b) : BitConverter.ToDouble(b);
                        return new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(b)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(b, 4) / 0.3));
                    case 0xE7: case 0xEF: case 0xA7: case 0xAF:
                        bool plp = U16() == 0xFFFF;
                        Bytes(5);
                        byte[] texto = plp ? Plp() : Curto();
                        return texto == null ? null : (tipo == 0xE7 || tipo == 0xEF ? Encoding.Unicode : Encoding.Latin1).GetString(texto);
                    case 0x63: case 0x23:
                        U32();
                        Bytes(5);
                        int tamanho = (int)U32();
                        return tamanho == -1 ? null : (tipo == 0x63 ? Encoding.Unicode : Encoding.Latin1).GetString(Bytes(tamanho));
                    default:
                        throw new NotSupportedException("The SQL Server stand-in does not take parameters of TDS type 0x" + tipo.ToString("X2"));
                }
            }

            private byte[] Curto()
            {
                int n = U16();
                return n == 0xFFFF ? null : Bytes(n);
            }

            private byte[] Plp()
            {
                Posicao += 8;
                if (BitConverter.ToUInt64(Dados, Posicao - 8) == ulong.MaxValue)
                    return null;
                MemoryStream dados = new MemoryStream();
                for (int n = (int)U32(); n > 0; n = (int)U32())
                    dados.Write(Bytes(n));
                return dados.ToArray();
            }
        }

        /// <summary>Builds the tokens of one server message.</summary>
        private class Resposta
        {
            private readonly MemoryStream dados = new MemoryStream();
            public readonly BinaryWriter W;

            public Resposta() { W = new BinaryWriter(dados, Encoding.Unicode); }

            public byte[] ToArray() { W.Flush(); return dados.ToArray(); }

            public static byte[] BVarchar(string s)
            {
                return new byte[] { (byte)s.Length }.Concat(Encoding.Unicode.GetBytes(s)).ToArray();
            }

            public void Token(byte token, byte[] conteudo)
            {
                W.Write(token);
                W.Write((ushort)conteudo.Length);
                W.Write(conteudo);
            }

            public void ReturnStatus()
            {
                W.Write((byte)0x79);
                W.Write(0);
            }

            public void EnvChange(byte tipo, IEnumerable<byte> novo, byte[] antigo)
            {
                Token(0xE3, new byte[] { tipo }.Concat(novo).Concat(antigo).ToArray());
            }

            public void Done(byte token, ushort estado, long linhas, ushort comando = 0)
            {
                W.Write(token);
                W.Write(estado);
                W.Write(comando);
                W.Write(linhas);
            }

            public void Erro(string mensagem)
            {
                MemoryStream erro = new MemoryStream();
                BinaryWriter e = new BinaryWriter(erro);
                // Every failure is reported as error 50000, state 1, severity 16, with the
                // exception text. SQL Server sends the number and severity of the actual error.
                e.Write(50000);
                e.Write((byte)1);
                e.Write((byte)16);
                e.Write((ushort)mensagem.Length);
                e.Write(Encoding.Unicode.GetBytes(mensagem));
                e.Write(BVarchar("stand-in"));
                e.Write((byte)0);
                e.Write(1);
                Token(0xAA, erro.ToArray());
            }

            public void Colunas(Resultado resultado)
            {
                W.Write((byte)0x81);
                W.Write((ushort)resultado.Nomes.Length);
                for (int i = 0; i < resultado.Nomes.Length; i++)
                {
                    W.Write(0u);
                    // Every column is declared nullable, whatever the data. SQL Server reports
                    // each column's real nullability.
                    W.Write((ushort)0x0001);
                    switch (resultado.Tipos[i])
                    {
                        case Tipo.Int: W.Write(new byte[] { 0x26, 4 }); break;
                        case Tipo.BigInt: W.Write(new byte[] { 0x26, 8 }); break;
                        case Tipo.Float: W.Write(new byte[] { 0x6D, 8 }); break;
                        case Tipo.DateTime: W.Write(new byte[] { 0x6F, 8 }); break;
                        default: W.Write((byte)0xE7); W.Write((ushort)8000); W.Write(Collation); break;
                    }
                    W.Write(BVarchar(resultado.Nomes[i]));
                }
            }

            public void Linha(Resultado resultado, object[] linha)
            {
                W.Write((byte)0xD1);
                for (int i = 0; i < linha.Length; i++)
                {
                    object v = linha[i];
                    bool nulo = v == DBNull.Value;
                    switch (resultado.Tipos[i])
                    {
                        case Tipo.Int: W.Write((byte)(nulo ? 0 : 4)); if (!nulo) W.Write((int)(long)v); break;
                        case Tipo.BigInt: W.Write((byte)(nulo ? 0 : 8)); if (!nulo) W.Write((long)v); break;
                        case Tipo.Float: W.Write((byte)(nulo ? 0 : 8)); if (!nulo) W.Write(Convert.ToDouble(v)); break;
                        case Tipo.DateTime:
                            W.Write((byte)(nulo ? 0 : 8));
                            if (nulo)
                                break;
                            DateTime d = DateTime.Parse((string)v, CultureInfo.InvariantCulture);
                            W.Write((d.Date - new DateTime(1900, 1, 1)).Days);
                            W.Write((uint)Math.Round(d.TimeOfDay.TotalMilliseconds * 0.3));
                            break;
                        default:
                            byte[] texto = nulo ? null : Encoding.Unicode.GetBytes(Convert.ToString(v, CultureInfo.InvariantCulture));
                            W.Write((ushort)(nulo ? 0xFFFF : texto.Length));
                            if (!nulo) W.Write(texto);
                            break;
                    }
                }
            }
        }
    }
}
