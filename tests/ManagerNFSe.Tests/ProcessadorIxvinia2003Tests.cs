/*
 * Checks the processor that Registry returns for a configuration built over a freshly recreated
 * database. The tests follow a note through its states and read the NotasFiscais rows directly
 * through Executor: pending lists by date and number, batch generation (status 1 and an RPS
 * sequence), saving the send file, handling the city's return (status 2) and cancelling (status
 * 4). NfseDoLote builds that return from the generated batch XML. Other tests cover the RPS
 * sequence, the order check for sent notes, order numbers in Discriminacao, connection cleanup and
 * the connection test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using ManagerNFSe.Modelo.Dto;
using ManagerNFSe.Repositorio;
using ManagerNFSe.Repositorio.Engine;
using ManagerNFSe.Repositorio.Ixvinia2003.DataAccess;
using Xunit;

namespace ManagerNFSe.Tests
{
    /// <summary>
    /// The Ixvinia2003 processor as Registry joins it, against the Firebird demo database.
    /// </summary>
    public class ProcessadorIxvinia2003Tests
    {
        /// <summary>
        /// Every element lookup in the batch XML and in the NFS-e built below uses this namespace,
        /// so an element in another namespace would not be found.
        /// </summary>
        private static readonly XNamespace Tipos = "http://www.ginfes.com.br/tipos_v03.xsd";
        /// <summary>
        /// xUnit creates a new instance for each test, so each test starts on a recreated database,
        /// and changes to _config stay within that test.
        /// </summary>
        private readonly ConfigAplicacaoDto _config = Ambiente.Configuracao(Ambiente.RecriarBanco());

        private IProcessadorRps Processador()
        {
            return Registry.ObterProcessador(_config);
        }

        private static object Campo(string campo, int codControle)
        {
            // Reads the first column of the first matching row. For example, Campo("StatusNFe", 7)
            // runs "select StatusNFe from NotasFiscais where CodControle = 7". Rows[0] throws when
            // no row matches.
            return Executor.GetDataTable($"select {campo} from NotasFiscais where CodControle = {codControle}").Rows[0][0];
        }

        [Fact]
        public void PesquisaPendentesPorDataENumeroEAutorizadas()
        {
            _config.ConfigSistema.ModoGeracaoRps = Sistema.TipoGeracaoRps.NumDocumento;
            var processador = Processador();

            // Filters by a window from yesterday to today and by numbers 101 to 103, and expects
            // exactly those three notes.
            var pendentes = processador.ObterListaNotasPendentes(DateTime.Today.AddDays(-1), DateTime.Today, 101, 103);

            Assert.Equal(new[] { 101, 102, 103 }, pendentes.Select(x => x.NumeroNota).OrderBy(x => x));
            Assert.All(pendentes, x => Assert.False(string.IsNullOrEmpty(x.Tomador)));
            // The same number range with a window in the future returns nothing, which shows the
            // dates filter too.
            Assert.Empty(processador.ObterListaNotasPendentes(DateTime.Today.AddDays(1), DateTime.Today.AddDays(2), 101, 103));
            // The overload without arguments still lists note 104, which lies outside the ranges
            // above.
            Assert.Contains(processador.ObterListaNotasPendentes(), x => x.NumeroNota == 104);

            Assert.Contains(processador.ObterListaNotasEnviadas(DateTime.Today.AddDays(-1), DateTime.Today, 0, 999999), x => x.NumeroNota == 100);
            Assert.Contains(processador.ObterListaAReimprimir(DateTime.Today.AddDays(-1), DateTime.Today, 0, 999999, 0, 999999, "", "ZZZZZZZ"), x => x.NumeroNota == 100);
        }

        [Fact]
        public void LoteEnviadoETratadoAtualizaABaseECancelamentoMarcaStatus4()
        {
            var processador = Processador();
            // Even with 0 and 0 as number bounds, the list must contain note 103 for Single to
            // succeed.
            var nota = processador.ObterListaNotasPendentes(DateTime.Today.AddDays(-1), DateTime.Today, 0, 0).Single(x => x.NumeroNota == 103);
            processador.NotasDtoParaGeracao = new[] { nota }.ToList();

            // ObtemLoteRPS builds from NotasDtoParaGeracao, so that list is set first.
            var lote = processador.ObtemLoteRPS();

            Assert.Equal(string.Empty, processador.ValidarLote(lote));
            // Generating the batch already marks the note with status 1 and stores an RPS sequence
            // greater than zero, before anything is sent.
            Assert.Equal(1, Convert.ToInt32(Campo("StatusNFe", nota.CodControle)));
            var rps = Convert.ToInt32(Campo("SequenciaLoteNFe", nota.CodControle));
            Assert.True(rps > 0);
            processador.SalvarLoteParaEnvio(lote);
            // The send file is named after that sequence plus "_ENV.Xml", inside DirEnvio.
            Assert.True(File.Exists(Path.Combine(_config.DiretoriosAplicacao.DirEnvio, rps + "_ENV.Xml")));

            string validacao = null;
            // The handler is attached before TratarNota so that the rejection message is captured.
            processador.OnValidacao += mensagem => validacao = mensagem;
            // A service value of 999.99 differs from the batch, so TratarNota returns false,
            // raises OnValidacao and leaves the status at 1.
            var divergente = NfseDoLote(lote.XML, 5001, "999.99");
            Assert.False(processador.TratarNota(new EstruturaArquivoDto { XmlRetorno = divergente }));
            Assert.NotNull(validacao);
            Assert.Equal(1, Convert.ToInt32(Campo("StatusNFe", nota.CodControle)));

            // The same NFS-e number with the batch's own values is accepted: status 2,
            // CampoChaveNFe set to 5001, and exactly one NotaFiscalEletronica row.
            Assert.True(processador.TratarNota(new EstruturaArquivoDto { XmlRetorno = NfseDoLote(lote.XML, 5001, null), NumeroProtocolo = "9" }));
            Assert.Equal(2, Convert.ToInt32(Campo("StatusNFe", nota.CodControle)));
            Assert.Equal(5001, Convert.ToInt32(Campo("CampoChaveNFe", nota.CodControle)));
            Assert.Equal(1, Convert.ToInt32(Executor.GetDataTable($"select count(*) from NotaFiscalEletronica where CodControle = {nota.CodControle}").Rows[0][0]));

            Assert.True(processador.AtualizarNotaCancelada(nota));
            Assert.Equal(4, Convert.ToInt32(Campo("StatusNFe", nota.CodControle)));
        }

        [Fact]
        public void SequenciaRpsEOrdemDasNotasEnviadas()
        {
            var processador = Processador();
            Assert.True(processador.AtualizarSequenciaRps(50));
            Assert.Equal(50, processador.ObterSequenciaRps());

            _config.ConfigSistema.ModoGeracaoRps = Sistema.TipoGeracaoRps.NumDocumento;
            var pendentes = processador.ObterListaNotasPendentes(DateTime.Today.AddDays(-1), DateTime.Today, 101, 104);

            // Note 101 passes the order check and note 103 does not, and the check fills
            // SequenciaNotas.
            Assert.True(processador.VerificarSequenciaNotaEnviada(pendentes.Single(x => x.NumeroNota == 101)));
            Assert.False(processador.VerificarSequenciaNotaEnviada(pendentes.Single(x => x.NumeroNota == 103)));
            Assert.NotEmpty(processador.SequenciaNotas);
        }

        [Fact]
        public void DiscriminacaoListaCadaPedidoDaNotaUmaVez()
        {
            _config.ConfigSistema.ExibirNumeroPedido = true;
            var processador = Processador();
            // Adds a stock movement with order 100 to the note whose CodControle is 1004. The
            // expected list, 100 and 1004, must show each order only once.
            Executor.ExecuteNonQuery("insert into MovEstoque (Empresa, NumLancamento, TipoControle, CodControle, CodProduto, CodServico, CodEntidade, CodPedido, Descricao, QuantAtendida, ValorTotal, ValorBaseIcm) values (1, 7, 2, 1004, 8888888, '3', 'C000002', 100, 'Retorno', 1, 10, 10)");
            processador.NotasDtoParaGeracao = processador.ObterListaNotasPendentes(DateTime.Today.AddDays(-1), DateTime.Today, 0, 0).Where(x => x.NumeroNota == 104).ToList();

            var discriminacao = XDocument.Parse(processador.ObtemLoteRPS().XML).Descendants(Tipos + "Discriminacao").Single().Value;

            // Takes the text after the ten-character "PEDIDO(S):" label and splits it on spaces
            // and line breaks.
            var pedidos = discriminacao.Substring(discriminacao.IndexOf("PEDIDO(S):") + 10).Split(new[] { ' ', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(new[] { "100", "1004" }, pedidos.OrderBy(x => x));
        }

        [Fact]
        public void ExecutorFechaAsConexoesQueAbre()
        {
            // Gets the processor through Registry with this configuration before Executor is used
            // directly.
            Processador();
            // Counts the open connections on the Firebird server. The later count must match, so
            // any connection left open by the loop would raise it.
            Func<int> conexoes = () => Convert.ToInt32(Executor.ExecuteScalar("select count(*) from mon$attachments"));
            var antes = conexoes();
            var parametros = new Dictionary<string, object> { { "@Empresa", 1 }, { "@TipoControle", 2 }, { "@CodControle", 0 }, { "@NumeroCupom", 0 }, { "@NumeroSerieECF", "" } };

            // Three rounds of each call shape, with and without parameters and through the
            // procedure, so a leak would add up.
            for (var i = 0; i < 3; i++)
            {
                Executor.ExecuteNonQuery("update NotasFiscais set Serie = Serie where CodControle = 0");
                Executor.ExecuteNonQuery("update NotasFiscais set Serie = Serie where CodControle = @CodControle", new Dictionary<string, object> { { "@CodControle", 0 } });
                Executor.GetDataTable("select Serie from NotasFiscais where CodControle = @CodControle", new Dictionary<string, object> { { "@CodControle", 0 } });
                Executor.ExecutarProcedure("Execute procedure AtualizarCupomFiscal (@Empresa, @TipoControle, @CodControle, @NumeroCupom, @NumeroSerieECF)", parametros);
            }

            Assert.Equal(antes, conexoes());
        }

        [Fact]
        public void TestarConexaoInformaFalha()
        {
            Assert.True(Executor.TestarConexao(_config.ConfigBancoDados));

            // Swaps the password text in the connection string so that the login fails.
            var errada = new BancoDados { TipoBanco = BancoDados.ProviderBanco.Firebird, ConnectionString = _config.ConfigBancoDados.ConnectionString.Replace("masterkey", "errada") };
            Assert.False(Executor.TestarConexao(errada));
            // A failed test must leave its reason in MensagemErro.
            Assert.False(string.IsNullOrEmpty(Executor.MensagemErro));
        }

        /// <summary>
        /// The NFS-e the city would issue for the batch's first RPS: its identification, services and
        /// customer, with another service value when one is given.
        /// </summary>
        public static string NfseDoLote(string xmlLote, int numero, string valorServicos)
        {
            // Only the batch's first InfRps is used.
            var infRps = XDocument.Parse(xmlLote).Descendants(Tipos + "InfRps").First();
            // Works on a copy, so changing the value does not alter the parsed batch.
            var servico = new XElement(infRps.Element(Tipos + "Servico"));
            // With null, the batch's own service value is kept, which gives the matching return
            // used above.
            if (valorServicos != null) servico.Element(Tipos + "Valores").Element(Tipos + "ValorServicos").Value = valorServicos;
            // The service block and the customer's child elements are taken from the RPS, so
            // TratarNota finds the same data it sent, apart from any changed value.
            var nfse = new XElement(Tipos + "CompNfse", new XElement(Tipos + "Nfse", new XElement(Tipos + "InfNfse",
                new XElement(Tipos + "Numero", numero),
                new XElement(Tipos + "CodigoVerificacao", "V" + numero),
                new XElement(Tipos + "DataEmissao", DateTime.Now.ToString("s")),
                infRps.Element(Tipos + "IdentificacaoRps"),
                new XElement(Tipos + "DataEmissaoRps", infRps.Element(Tipos + "DataEmissao").Value),
                servico,
                new XElement(Tipos + "TomadorServico", infRps.Element(Tipos + "Tomador").Elements()))));
            // Serialized without indentation as a single string, ready to be used as XmlRetorno.
            return nfse.ToString(SaveOptions.DisableFormatting);
        }
    }
}
