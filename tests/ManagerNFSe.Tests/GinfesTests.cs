/*
 * Drives the engines against the Ginfes web service the way the screens do. A batch is saved into
 * DirEnvio, EngineEnvioLote sends it and writes a _RET file, and the lot, RPS, number, cancel and
 * situation queries then carry on with the protocol and numbers it returns. Every instance gets a
 * configuration on a newly recreated database and makes sure the services are running. Error cases
 * check the files written to DirValidacaoErro and the exception raised when the server cannot be
 * reached. EnviarLote is public and static, so ExternosTests also uses it with its own processor.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using ManagerNFSe.Modelo.Dto;
using ManagerNFSe.Modelo.Entidades;
using ManagerNFSe.Repositorio;
using ManagerNFSe.Repositorio.Engine;
using ManagerNFSe.Repositorio.SchemasV300;
using ManagerNFSe.Sefaz;
using ManagerNFSe.Sefaz.CancelamentoGinfes;
using ManagerNFSe.Sefaz.ConsultaGinfes;
using ManagerNFSe.Sefaz.EnvioGinfes;
using ManagerNFSe.Sefaz.Fabrica;
using Xunit;

namespace ManagerNFSe.Tests
{
    /// <summary>
    /// The web-service clients through the engines, as the screens call them, against the Ginfes stand-in.
    /// </summary>
    public class GinfesTests
    {
        /// <summary>
        /// Field initialisers run for every instance, and xUnit makes one instance per test, so
        /// each test starts on a recreated database.
        /// </summary>
        private readonly ConfigAplicacaoDto _config = Ambiente.Configuracao(Ambiente.RecriarBanco());

        public GinfesTests()
        {
            Ambiente.IniciarServicos();
        }

        /// <summary>
        /// Signs and saves the batch in DirEnvio and lets EngineEnvioLote send what it finds there.
        /// </summary>
        public static EstruturaArquivoDto EnviarLote(IProcessadorRps processador, string rps)
        {
            // The batch number, CNPJ and municipal registration are fixed; only the RPS XML comes
            // from the caller.
            var lote = new LoteRPS { NumeroLote = 7, NumeroCNPJ = 27451938000184, InscricaoMunicipal = "123456" };
            lote.AddNota().SetXml(rps);
            // The engine sends only what it finds in DirEnvio, so the batch must be saved before
            // IniciaMonitoramento.
            processador.SalvarLoteXmlParaEnvio(new LayoutGinfes().GeraXmlEnvioLote(lote));

            var engine = new EngineEnvioLote(processador);
            // Set from OnEnvioCompleted. The wait allows up to 60 seconds and fails the test if
            // the event never fires.
            var enviado = new ManualResetEvent(false);
            engine.OnEnvioCompleted += () => enviado.Set();
            engine.IniciaMonitoramento();
            Assert.True(enviado.WaitOne(60000));

            // The note number is read from the batch XML, generated again in the same way, to
            // locate the <number>_RET.xml that the engine wrote in DirRetorno.
            var numero = new LayoutGinfes().ObterNumeroNota(new LayoutGinfes().GeraXmlEnvioLote(lote));
            return UtilGeradorArquivo.LerDadosArquivo(File.ReadAllText(Path.Combine(processador.ConfigAplicacao.DiretoriosAplicacao.DirRetorno, numero + "_RET.xml")));
        }

        [Fact]
        public void LoteEnviadoConsultadoRecebidoECancelado()
        {
            var processador = Registry.ObterProcessador(_config);
            // A random number keeps the notes of different runs apart on the service.
            var numero = new Random().Next(1000, 999999);
            var retorno = EnviarLote(processador, Amostras.Rps(numero));

            // A send reply only says the batch is waiting for processing, and the situation query
            // below leaves that status unchanged.
            Assert.Equal(StatusNota.EnviadaProcessamento, retorno.Status);
            Assert.False(string.IsNullOrEmpty(retorno.NumeroProtocolo));

            var consulta = new EngineConsultaLote(processador);
            consulta.ConsultarSituacaoLote(_config.Emitente.CnpjPrestador, _config.Emitente.InscricaoMunicipal, retorno);
            Assert.Equal(StatusNota.EnviadaProcessamento, retorno.Status);

            // ConsultarLote writes <number>_TRAT.xml to DirTratamento and <number>_<key>.xml to
            // DirImpressao, both checked below.
            Assert.True(consulta.ConsultarLote(numero.ToString(), retorno.NumeroProtocolo));
            var tratamento = UtilGeradorArquivo.LerDadosArquivo(File.ReadAllText(Path.Combine(_config.DiretoriosAplicacao.DirTratamento, numero + "_TRAT.xml")));
            var nfse = LayoutGinfes.ObterDadosNota(tratamento.XmlRetorno, retorno.NumeroProtocolo);
            Assert.Equal(numero, nfse.NumeroNota);
            // The total and the taker's CNPJ come from the sample RPS.
            Assert.Equal(150.0, nfse.ValorTotal);
            Assert.Equal("44555666000199", nfse.CNPJTomador);
            Assert.True(File.Exists(Path.Combine(_config.DiretoriosAplicacao.DirImpressao, $"{numero}_{nfse.ChaveAcesso}.xml")));

            var envio = new EngineEnvioLote(processador);
            // The RPS query uses the note number and series, while ConsultaNotaPorNumero uses the
            // service's own number.
            var nota = new NotaPesquisaDto { NumeroNota = numero, NumeroNotaServico = nfse.NumeroNotaServico, Serie = "1" };
            Assert.Equal(StatusNota.Autorizada, envio.ConsultarNotaRps(nota).Status);
            Assert.Equal(StatusNota.Autorizada, envio.ConsultaNotaPorNumero(new NotaPesquisaDto { NumeroNota = nfse.NumeroNotaServico }).Status);

            var cancelamento = new EngineCancelamento(processador);
            cancelamento.CancelarNFse(nota);
            // The cancellation is confirmed through the situation query, whose text must contain
            // 'cancelad' in any letter case.
            Assert.Contains("cancelad", cancelamento.ConsultarSituacaoNota(nfse.NumeroNotaServico.ToString()), StringComparison.OrdinalIgnoreCase);
        }

        [Fact]
        public void ProtocoloDesconhecidoEServidorForaDoAr()
        {
            var consulta = new EngineConsultaLote(Registry.ObterProcessador(_config));

            // A protocol unknown to the service gives false and an error file 99_* in
            // DirValidacaoErro with a non-empty message.
            Assert.False(consulta.ConsultarLote("99", "123456789"));
            var erro = Directory.GetFiles(_config.DiretoriosAplicacao.DirValidacaoErro, "99_*").Single();
            Assert.NotEmpty(UtilGeradorArquivo.LerDadosArquivo(File.ReadAllText(erro)).Mensagem);

            // A batch file that is not XML gets its error file, its message holding the stack trace.
            File.WriteAllText(Path.Combine(_config.DiretoriosAplicacao.DirEnvio, "98_ENV.Xml"), "<EnviarLoteRpsEnvio>");
            var engine = new EngineEnvioLote(Registry.ObterProcessador(_config));
            var enviado = new ManualResetEvent(false);
            engine.OnEnvioCompleted += () => enviado.Set();
            engine.IniciaMonitoramento();
            // OnEnvioCompleted fires even when sending fails.
            Assert.True(enviado.WaitOne(60000));
            var mensagem = UtilGeradorArquivo.LerDadosArquivo(File.ReadAllText(Path.Combine(_config.DiretoriosAplicacao.DirValidacaoErro, "98_ERRO.xml"))).Mensagem;
            Assert.StartsWith("Erro ao enviar lotes pendentes", mensagem);
            Assert.Contains("<", mensagem);

            // No server listens on port 1 here, so the query cannot connect and the engine raises
            // an ApplicationException.
            _config.ConfigWebService.Url = "http://127.0.0.1:1/ServiceGinfesImpl";
            var falha = Assert.Throws<ApplicationException>(() => consulta.ConsultarLote("99", "123456789"));
            Assert.Contains("Erro ao efetuar operação com a GINFES", falha.Message);
        }

        /// <summary>
        /// The generic clients built empty and configured afterwards, and the service's error lists,
        /// which come in each reply's own namespace.
        /// </summary>
        [Fact]
        public void ClientesGenericosEListasDeErroDoServico()
        {
            var certificado = Amostras.Certificado;
            var envio = new EnvioLote<EnvioLoteRpsGinfes>(Ambiente.UrlGinfes, certificado);
            // A root element with no content is refused by the service with code E160.
            var recusado = envio.EnviarLoteRps("5", "<EnviarLoteRpsEnvio xmlns=\"http://www.ginfes.com.br/servico_enviar_lote_rps_envio_v03.xsd\"/>");
            Assert.True(recusado.Erro);
            Assert.Contains("E160", recusado.MensagemRetorno);
            // ObterRetornoServico for batch 5 returns the same refusal.
            Assert.Contains("E160", envio.ObterRetornoServico("5").MensagemRetorno);

            var cancelamento = new CancelamentoNFse<CancelamentoNFseGinfes>();
            // This client is created empty and only gets its CNPJ, registration, certificate and
            // URL here.
            cancelamento.SetarConfiguracao("27451938000184", "123456", certificado, Ambiente.UrlGinfes, 30);
            // Cancelling a note number the service does not have gives an E11 error.
            Assert.Contains("E11", cancelamento.CancelarNFse("999999").MensagemRetorno);

            var situacao = new ConsultaSituacaoNFse<ConsultaSituacaoNFseGinfes>("27451938000184", "123456", certificado, Ambiente.UrlGinfes, "999999", 30);
            Assert.Contains("E11", situacao.ConsultarNFse().MensagemRetorno);
            // The factory builds the homologation Ginfes client for protocol 1, which the service
            // does not know and reports as E86.
            var status = FabricaConsulta.NovaConsultaStatusLoteRps(WebService.TipoOperacao.Homologacao, WebService.TipoWebService.Ginfes, "27451938000184", "123456", "1", Ambiente.UrlGinfes, certificado, 30, new Proxy());
            Assert.Contains("E86", status.ConsultarStatus().MensagemRetorno);

            var validador = new ValidadorSchema(Schemas.ObterSchemas()) { ArquivoXML = "<EnviarLoteRpsEnvio xmlns=\"http://www.ginfes.com.br/servico_enviar_lote_rps_envio_v03.xsd\"/>" };
            // The same validator runs twice. The second run must return false and keep the same
            // message, so messages do not pile up across calls.
            validador.Validar();
            var primeira = validador.Mensagem;
            Assert.False(validador.Validar());
            Assert.Equal(primeira, validador.Mensagem);
        }
    }
}
