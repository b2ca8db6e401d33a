/*
 * Builds output file names for an invoice and writes its returned XML to disk, using the
 * directories and print settings held in the application configuration. The constructor reads that
 * configuration from the processor once and keeps it in Configuracao, which every method here
 * reads. The two XML writers parse the return XML through LayoutGinfes.ObterDadosNota and put its
 * ChaveAcesso into the file name. The PDF and slip methods only build or find paths and write
 * nothing.
 */
using ManagerNFSe.Modelo;
using ManagerNFSe.Modelo.Dto;
using ManagerNFSe.Modelo.Entidades;
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml.Linq;

namespace ManagerNFSe.Repositorio.Engine
{
    public class Engine
    {
        public GravacaoLog GravadorLog { get; set; }
        public ConfigAplicacaoDto Configuracao { get; set; }
        public IProcessadorRps ProcessadorRps { get; set; }

        public Engine(IProcessadorRps processadorRps)
        {
            this.ProcessadorRps = processadorRps;
            this.Configuracao = processadorRps.ConfigAplicacao;
            GravadorLog = new GravacaoLog();
        }

        /// <summary>
        /// Writes the return XML to the print directory as Numero_ChaveAcesso.xml and returns the
        /// full path. For example, number 15 with key K gives DirImpressao\15_K.xml. Parsing keeps
        /// whitespace text nodes, and XML that does not parse throws before any file is written.
        /// </summary>
        protected String SalvarNotaImpressao(EstruturaArquivoDto nota)
        {
            var notaDados = LayoutGinfes.ObterDadosNota(nota.XmlRetorno, nota.NumeroProtocolo);
            var nomeArquivoNota = String.Format(@"{0}\{1}_{2}.xml", Configuracao.DiretoriosAplicacao.DirImpressao, nota.Numero, notaDados.ChaveAcesso);

            XDocument.Parse(nota.XmlRetorno, LoadOptions.PreserveWhitespace).Save(nomeArquivoNota);

            return nomeArquivoNota;
        }

        /// <summary>
        /// Uses the same naming as SalvarNotaImpressao but writes to the backup directory, and Save
        /// replaces any file that already has that name.
        /// </summary>
        public String SalvarBackupNota(EstruturaArquivoDto nota)
        {
            var notaDados = LayoutGinfes.ObterDadosNota(nota.XmlRetorno, nota.NumeroProtocolo);
            var nomeArquivoNota = String.Format(@"{0}\{1}_{2}.xml", Configuracao.DiretoriosAplicacao.DirBackup, nota.Numero, notaDados.ChaveAcesso);

            XDocument.Parse(nota.XmlRetorno, LoadOptions.PreserveWhitespace).Save(nomeArquivoNota);

            return nomeArquivoNota;
        }

        /// <summary>
        /// Returns an empty string when PDF export is off, so empty means no PDF. Otherwise the
        /// name is NumeroSite left-padded with zeros to six characters, so 42 gives 000042.pdf
        /// under CaminhoArquivoExportacao. No file is created here.
        /// </summary>
        public String ObterNomeArquivoPdf(EstruturaArquivoDto nota)
        {
            var arquivoPdf = String.Empty;
            if (Configuracao.ConfigImpressao.HabilitarExportacaoPdf)
            {
                var notaDados = LayoutGinfes.ObterDadosNota(nota.XmlRetorno, nota.NumeroProtocolo);
                arquivoPdf = String.Format(@"{0}\{1}.pdf", Configuracao.ConfigImpressao.CaminhoArquivoExportacao, nota.NumeroSite.PadLeft(6,'0'));
            }
            return arquivoPdf;
        }

        /// <summary>
        /// Lists existing slip PDFs whose names start with the six-character padded NumeroSite and
        /// an underscore, such as 000042_1.pdf for site number 42. The list is empty when export is
        /// off or no slip folder is set. If the configured folder does not exist, GetFiles throws.
        /// </summary>
        public List<String> ObterNomeArquivoBoleto(EstruturaArquivoDto nota)
        {
            List<String> arquivoPdfList = new List<String>();
            if (Configuracao.ConfigImpressao.HabilitarExportacaoPdf && !String.IsNullOrEmpty(Configuracao.ConfigImpressao.CaminhoArquivoPdfBoleto))
            {
                DirectoryInfo dir = new DirectoryInfo(Configuracao.ConfigImpressao.CaminhoArquivoPdfBoleto);
                foreach (var file in dir.GetFiles(String.Format("{0}_*.pdf", nota.NumeroSite.PadLeft(6, '0'))))
                {
                    arquivoPdfList.Add(file.FullName);
                }
            }
            return arquivoPdfList;
        }
    }
}
