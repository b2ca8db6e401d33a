using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using ManagerNFSe.Apresentacao;
using ManagerNFSe.Apresentacao.Controles;
using ManagerNFSe.Modelo.Dto;
using ManagerNFSe.Modelo.Entidades;
using ManagerNFSe.Repositorio;
using ManagerNFSe.Repositorio.Engine;
using Xunit;

namespace ManagerNFSe.Tests
{
    /// <summary>
    /// J13: the automatic mode of an RsNet company, which answers the files another system drops in
    /// DirTemp: RPS batches to send and _CON, _CERT and _RPS requests.
    /// </summary>
    public class AutomaticoTests : IDisposable
    {
        /// <summary>
        /// The configuration file sits beside the test binaries, where FormMenu reads it. Dispose
        /// deletes it after every test.
        /// </summary>
        private static readonly string Arquivo = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigAplicacaoDto.NomeArquivoConfiguracao);
        /// <summary>
        /// Each test instance gets its own fresh folder tree. The connection string is empty.
        /// </summary>
        private readonly ConfigAplicacaoDto _config = Ambiente.Configuracao(string.Empty);
        private readonly int _numero = new Random().Next(1000, 999999);

        /// <summary>
        /// xunit builds a new instance for every fact, so this runs before each test.
        /// IniciarServicos runs the script only once per process.
        /// </summary>
        public AutomaticoTests()
        {
            Ambiente.IniciarServicos();
            Tela.Iniciar();
            _config.ConfigSistema.Tipo = Sistema.TipoSistema.RsNet;
            _config.ConfigSistema.TempoRespostaRSNET = 1;
        }

        public void Dispose()
        {
            // The timer is static: stopping it through any ucEnvio stops the one the program started.
            new ucEnvio(Registry.ObterProcessador(_config)).PararMonitaracao();
            File.Delete(Arquivo);
        }

        /// <summary>
        /// Drops the file whole, as the other system must: the monitor removes a file it cannot read.
        /// </summary>
        private void Soltar(string nome, string xml)
        {
            // The draft is written in the system temp folder, and DirTemp is also under
            // Path.GetTempPath(). The Move is therefore a rename on the same volume, and the
            // monitor never sees a partly written file.
            var rascunho = Path.GetTempFileName();
            File.WriteAllText(rascunho, xml);
            File.Move(rascunho, Path.Combine(_config.DiretoriosAplicacao.DirTemp, nome));
        }

        /// <summary>
        /// The replies of that name in DirRetorno, as far as written: the engines name them _RET.xml
        /// and _RET.XML, one file on the Windows disk, two here.
        /// </summary>
        private XElement[] Retornos(string nome)
        {
            // OrdinalIgnoreCase lets a single name match both _RET.xml and _RET.XML.
            return Directory.GetFiles(_config.DiretoriosAplicacao.DirRetorno)
                .Where(x => string.Equals(Path.GetFileName(x), nome, StringComparison.OrdinalIgnoreCase))
                .Select(Ler).Where(x => x != null).ToArray();
        }

        private static XElement Ler(string arquivo)
        {
            // Polling may catch a reply that is still being written. Returning null lets the wait
            // try again instead of failing the test.
            try
            {
                return XDocument.Load(arquivo).Root;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private bool TempVazio()
        {
            // An empty DirTemp means the monitor has taken every dropped file.
            return Directory.GetFiles(_config.DiretoriosAplicacao.DirTemp).Length == 0;
        }

        [Fact]
        public void MenuRsNetEnviaLoteSoltoEmTempEResponde_CON()
        {
            // Makes this company the current one, so that the FormMenu below runs in RsNet mode.
            ucConfiguracao.SalvarConfiguracao(Ambiente.Master(_config));

            using (var menu = new FormMenu())
            {
                menu.Show();
                // Processes pending messages so that the form finishes starting before files are
                // dropped.
                Application.DoEvents();

                // Lot number 7 is checked again in the expected status message. The CNPJ and
                // registration match the RPS template.
                var lote = new LoteRPS { NumeroLote = 7, NumeroCNPJ = 27451938000184, InscricaoMunicipal = "123456" };
                lote.AddNota().SetXml(Amostras.Rps(_numero));
                Soltar(_numero + "_LOTE.xml", new LayoutGinfes().GeraXmlEnvioLote(lote));

                XElement protocolo = null;
                // The assignment inside the lambda keeps the protocol element for the query step
                // that follows.
                Tela.Esperar(() => (protocolo = Retornos(_numero + "_RET.xml").Select(x => x.Element("NumeroProtocolo")).FirstOrDefault(x => x != null)) != null);
                // The exact casing _ENV.Xml matters on a case-sensitive disk.
                Assert.True(File.Exists(Path.Combine(_config.DiretoriosAplicacao.DirRetorno, _numero + "_ENV.Xml")));
                Assert.True(TempVazio());

                Soltar(_numero + "_CON.xml", $"<ConsultaLote><NumeroNota>{_numero}</NumeroNota><Protocolo>{protocolo.Value}</Protocolo></ConsultaLote>");

                XElement situacao = null;
                // Also waits for TempVazio, so that the _CON file has been consumed before the
                // assertions run.
                Tela.Esperar(() => (situacao = Retornos(_numero + "_RET.xml").Select(x => x.Element("Mensagem")).FirstOrDefault(x => x != null && x.Value.StartsWith("Situacao do Lote"))) != null && TempVazio());
                Assert.Equal("Situacao do Lote: Numero: 7 - Status: ProcessadoComSucesso", situacao.Value);
                Assert.Empty(Tela.Dialogos);
            }
        }

        [Fact]
        public void PedidosDeCertificadoEDeRpsRespondidosEmRetorno()
        {
            var processador = Registry.ObterProcessador(_config);
            // Sends the RPS first, so the _RPS query for _numero finds an issued note.
            GinfesTests.EnviarLote(processador, Amostras.Rps(_numero));
            var desconhecido = _numero + 1000000;
            new ucEnvio(processador).IniciarMonitoracao();

            // Asks for DataValidade and Ambiente but not TipoRegimeTributacao. The assertions on
            // dados expect the reply to contain only the two requested fields.
            Soltar("DADOS_CERT.xml", "<Dados><DataValidade>SIM</DataValidade><Ambiente>SIM</Ambiente><TipoRegimeTributacao>NAO</TipoRegimeTributacao></Dados>");
            Soltar(_numero + "_RPS.xml", $"<ConsultaRps><NumeroRps>{_numero}</NumeroRps><SerieRps>1</SerieRps></ConsultaRps>");
            Soltar(desconhecido + "_RPS.xml", $"<ConsultaRps><NumeroRps>{desconhecido}</NumeroRps><SerieRps>1</SerieRps></ConsultaRps>");

            XElement dados = null, tratamento = null, resposta = null;
            // All three replies must be present together with an empty DirTemp. This way no
            // assertion runs while a request is still waiting.
            Tela.Esperar(() => TempVazio()
                && (dados = Retornos("DADOS_RET.XML").SingleOrDefault()) != null
                && (tratamento = Ler(Path.Combine(_config.DiretoriosAplicacao.DirRetorno, _numero + "_TRAT.xml"))) != null
                && (resposta = Retornos(desconhecido + "_RET.XML").SingleOrDefault()) != null);

            Assert.Equal(_config.ObterDataValidadeCertificado(), dados.Element("DataValidade").Value);
            Assert.Equal("0", dados.Element("Ambiente").Value);
            Assert.Null(dados.Element("TipoRegimeTributacao"));

            // The _TRAT file holds the processed note for the known RPS. Its XmlRetorno must carry
            // the same RPS number.
            var nota = UtilGeradorArquivo.LerDadosArquivo(tratamento.ToString());
            Assert.Equal(StatusNota.Autorizada, nota.Status);
            Assert.Equal("cliente@example.com", nota.EmailTomador);
            Assert.Equal(_numero, LayoutGinfes.ObterDadosNota(nota.XmlRetorno, string.Empty).NumeroNota);
            // Exactly one backup file for this number shows that the note was backed up once.
            Assert.Single(Directory.GetFiles(_config.DiretoriosAplicacao.DirBackup, _numero + "_*.xml"));

            // The unknown RPS gets an error reply rather than a note.
            Assert.Equal("Erro", resposta.Element("StatusNota").Value);
            Assert.StartsWith("E4", resposta.Element("Mensagem").Value);
            Assert.Empty(Tela.Dialogos);
        }
    }
}
