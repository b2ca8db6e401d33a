using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using ManagerNFSe.Modelo.Dto;
using ManagerNFSe.Repositorio;
using ManagerNFSe.Repositorio.Engine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ManagerNFSe.Tests
{
    /// <summary>
    /// The demo company's configuration against the Firebird demo database and the Ginfes stand-in,
    /// with its folders in a fresh temporary directory.
    /// </summary>
    public static class Ambiente
    {
        public const string UrlGinfes = "http://127.0.0.1:8085/ServiceGinfesImpl";

        /// <summary>
        /// One test process runs many sessions of the program on xunit's pool threads. A pool thread
        /// that once created a control keeps WinForms' synchronization context, on which mono's web
        /// requests would wait for a message loop that the blocked call itself holds; and the
        /// screens' timers (the automatic printing loop) keep pool threads asleep.
        /// </summary>
        static Ambiente()
        {
            System.Threading.ThreadPool.SetMinThreads(32, 32);
            System.Windows.Forms.WindowsFormsSynchronizationContext.AutoInstall = false;
        }

        public static string Raiz
        {
            get
            {
                var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                while (!File.Exists(Path.Combine(dir.FullName, "ManagerNFSe.sln"))) dir = dir.Parent;
                return dir.FullName;
            }
        }

        private static bool servicos;

        /// <summary>
        /// Starts the stand-ins the program talks to (scripts/servicos.sh), unless they answer already.
        /// </summary>
        public static void IniciarServicos()
        {
            if (servicos) return;
            var processo = Process.Start(new ProcessStartInfo("bash", Path.Combine(Raiz, "scripts", "servicos.sh")) { UseShellExecute = false });
            processo.WaitForExit();
            Assert.Equal(0, processo.ExitCode);
            servicos = true;
        }

        /// <summary>
        /// Recreates the demo database (scripts/firebird.sh) for the tests, beside the program's, and returns
        /// its connection string.
        /// </summary>
        public static string RecriarBanco()
        {
            var banco = Path.Combine(Raiz, ".run", "db", "testes.fdb");
            var processo = Process.Start(new ProcessStartInfo("bash", Path.Combine(Raiz, "scripts", "firebird.sh") + " " + banco) { UseShellExecute = false, RedirectStandardOutput = true });
            var saida = processo.StandardOutput.ReadToEnd().Trim().Split('\n');
            processo.WaitForExit();
            Assert.Equal(0, processo.ExitCode);
            return saida[saida.Length - 1];
        }

        /// <summary>
        /// A recreated database numbers its RPS from 1 again; a random start keeps them new at the
        /// stand-in, which refuses an RPS it has already issued.
        /// </summary>
        public static void NumerarRpsAoAcaso(ConfigAplicacaoDto config)
        {
            Assert.True(Registry.ObterProcessador(config).AtualizarSequenciaRps(new Random().Next(1000, 900000)));
        }

        /// <summary>
        /// The companies' configuration file content, the first company being the current one.
        /// </summary>
        public static ConfigAplicacaoMasterDto Master(params ConfigAplicacaoDto[] configuracoes)
        {
            var master = new ConfigAplicacaoMasterDto();
            master.ConfiguracoesEmpresa.AddRange(configuracoes);
            master.ConfiguracaoEmpresaAtual = configuracoes[0].EmpresaAtual;
            return master;
        }

        /// <summary>
        /// Sends the pending invoice as Envio does, without its screen: the RPS batch from the
        /// database saved in DirEnvio and sent by EngineEnvioLote; returns the reply it files.
        /// </summary>
        public static EstruturaArquivoDto EnviarPendente(ConfigAplicacaoDto config, int numero)
        {
            var processador = Registry.ObterProcessador(config);
            processador.NotasDtoParaGeracao = processador.ObterListaNotasPendentes(DateTime.Today.AddDays(-1), DateTime.Today, 0, 0).Where(x => x.NumeroNota == numero).ToList();
            var lote = processador.ObtemLoteRPS();
            processador.SalvarLoteParaEnvio(lote);

            var engine = new EngineEnvioLote(processador);
            var enviado = new ManualResetEvent(false);
            engine.OnEnvioCompleted += () => enviado.Set();
            engine.IniciaMonitoramento();
            Assert.True(enviado.WaitOne(60000));
            return UtilGeradorArquivo.LerDadosArquivo(File.ReadAllText(Path.Combine(config.DiretoriosAplicacao.DirRetorno, lote.ObterNumeroNota() + "_RET.xml")));
        }

        public static ConfigAplicacaoDto Configuracao(string conexao)
        {
            var pasta = Path.Combine(Path.GetTempPath(), "managernfse-" + Guid.NewGuid().ToString("N"));
            var config = new ConfigAplicacaoDto { NomeCertificado = Amostras.NomeCertificado };
            var dirs = config.DiretoriosAplicacao;
            dirs.DirEnvio = Criar(pasta, "Envio");
            dirs.DirRetorno = Criar(pasta, "Retorno");
            dirs.DirValidacaoErro = Criar(pasta, "Erro");
            dirs.DirTratamento = Criar(pasta, "Tratamento");
            dirs.DirImpressao = Criar(pasta, "Impressao");
            dirs.DirBackup = Criar(pasta, "Backup");
            dirs.DirTemp = Criar(pasta, "Temp");
            config.ConfigSistema.NomeEmpresa = "Demonstração Serviços Ltda";
            config.ConfigSistema.Empresa = 1;
            config.ConfigSistema.SerieNota = "1";
            config.ConfigSistema.CidadePrestacaoServico = Sistema.LocalPrestacao.Prestador;
            config.ConfigWebService.Cidade = "RibeiraoPreto";
            config.ConfigWebService.TempoResposta = 1;
            config.ConfigWebService.Url = UrlGinfes;
            config.ConfigBancoDados.TipoBanco = BancoDados.ProviderBanco.Firebird;
            config.ConfigBancoDados.ConnectionString = conexao;
            config.Emitente.CnpjPrestador = "27451938000184";
            config.Emitente.InscricaoMunicipal = "123456";
            config.Emitente.CodigoCnae = "6209100";
            return config;
        }

        private static string Criar(string pasta, string nome)
        {
            return Directory.CreateDirectory(Path.Combine(pasta, nome)).FullName;
        }
    }
}
