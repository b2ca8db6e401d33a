/*
 * Turns NFS-e XML files into a Crystal report shown in the form, and can also export each note as
 * a PDF. For each file, ProcessarNotas reads the InfNfse element from the ginfes tipos_v03
 * namespace and adds rows to the shared dsNota dataset: note, identification, provider, taker,
 * service, values and description lines, all keyed by a sequential note id. The viewer then gets
 * that dataset through a custom layout file if the file exists, or through the built-in
 * crPrincipal report otherwise. When PDF export is on, a background thread copies dsNota for each
 * note id, filters it to that id, renders the same layout choice and writes the file, reporting
 * failures through OnErro. Every XML value passes through TratarCampo, which fills in defaults for
 * empty input, applies format strings and digit masks, and unescapes entities.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;
using ManagerNFSe.Apresentacao.Relatorio;
using ManagerNFSe.Modelo.Dto;
using ManagerNFSe.Modelo.Entidades;
using ManagerNFSe.Repositorio;
using DevExpress.XtraEditors;

namespace ManagerNFSe.Apresentacao
{
	public partial class FormImpressao : XtraForm
    {
        /// <summary>
        /// Signature for error reports from the PDF export; the message carries the note id and
        /// exception text.
        /// </summary>
        public delegate void Erro(string mensagem);
        /// <summary>
        /// Raised from the background export thread, so handlers run on that thread and not on the
        /// UI thread.
        /// </summary>
        public event Erro OnErro;
		/// <summary>
		/// Set by GerarDadosNotaFiscal to the Numero of the note just read, and read right after by
		/// ProcessarNotas to name that note's PDF; it always holds the number of the last note
		/// processed.
		/// </summary>
		public string numeroNF;
		
		#region Propriedades
		public ConfigAplicacaoDto Configuracao { get; set; }
		/// <summary>
		/// Documento do Relatório
		/// </summary>
		private ReportDocument ReportDocument { get; set; }

		/// <summary>
		/// Caminho e nome do arquivo da DANFE
		/// </summary>
		private string ArquivoDanfe { get; set; }

		/// <summary>
		/// Representação dos dados do danfe
		/// </summary>
		private dsDanfe dsNota { get; set; }

		/// <summary>
		/// Responsavel de manter os ids das notas fiscais para que possam ser gerados em loop.
		/// </summary>
		private List<ushort> ListaIdNotaFiscal { get; set; }

		/// <summary>
		/// Processador
		/// </summary>
		private IProcessadorRps Processador { get; set; }

	    /// <summary>
	    /// Maps each sequential note id to the full PDF path the export thread writes for it.
	    /// </summary>
	    private IDictionary<Int32, string> ListaNotasPdf { get; set; }
	    #endregion

	    /// <summary>
	    /// Builds only the controls; Configuracao, dsNota, Processador and the lists stay null, so
	    /// ProcessarNotas needs the configuration constructor.
	    /// </summary>
	    public FormImpressao()
	    {
	        InitializeComponent();
	    }

        public FormImpressao(ConfigAplicacaoDto configuracao)
			: this()
		{
			dsNota = new dsDanfe();
		    
			Configuracao = configuracao;
			// An empty path, or a path to a file that does not exist, makes ProcessarNotas fall
			// back to the built-in crPrincipal report.
			ArquivoDanfe = Configuracao.ConfigImpressao.LayoutPersonalizado;
			ListaIdNotaFiscal = new List<ushort>();

            // The processor resolves city names from municipality codes for ObterNomeCidade and
            // the provider's city for GerarDadosPrestador.
            Processador = Registry.ObterProcessador(Configuracao);
	        ListaNotasPdf = new Dictionary<Int32, string>();
		}

		/// <summary>
		/// Files are handled in list order, and their ids start at 1. The display report is bound
		/// only after every file has been read, so one viewer shows all notes. An exception from
		/// reading or parsing a file leaves this method before the report is bound.
		/// </summary>
		public void ProcessarNotas(List<string> arquivos)
		{
			// Incremented before use, so the first file gets id 1, the second id 2, and so on;
			// these ids link rows across every dsNota table.
			ushort idNotaFiscal = 0;
		    ListaNotasPdf.Clear();

			foreach (string nomeArquivo in arquivos)
			{
				// Cleared on each pass, so after the loop the list holds only the last note's id.
				ListaIdNotaFiscal.Clear();

				idNotaFiscal++;
				ListaIdNotaFiscal.Add(idNotaFiscal);
			
				XElement dsXml = ObterDataSet(nomeArquivo);

				// Fills dsNota and also sets numeroNF, which the next line depends on, so this
				// call must come first.
				AdicionaNota(dsXml, idNotaFiscal, 1);
                
                // Example: Numero "123" with export folder C:\Pdf gives C:\Pdf\000123.pdf. Numbers
                // with six or more digits are not padded.
                var pdfNomeArquivo = $"{Configuracao.ConfigImpressao.CaminhoArquivoExportacao}\\{numeroNF.PadLeft(6, '0')}.pdf";
			    ListaNotasPdf.Add(idNotaFiscal, pdfNomeArquivo);
		    }

		    // The thread starts before the viewer is bound and runs while the form stays usable;
		    // as a background thread it does not keep the process alive on exit.
		    if (Configuracao.ConfigImpressao.HabilitarExportacaoPdf)
		    {
		        var thread = new Thread(ProcessarNotaParaExportacao)
		        {
		            IsBackground = true
		        };
		        thread.Start();
		    }

		    try
		    {
		        // A document from an earlier call is released before it is replaced.
		        ReportDocument?.Dispose();
		        // Same layout choice as GerarExportacaoReport, so the screen and the exported PDFs
		        // use the same report.
		        if (!string.IsNullOrEmpty(ArquivoDanfe) && File.Exists(ArquivoDanfe))
		        {
		            ReportDocument = new ReportDocument();
		            ReportDocument.Load(ArquivoDanfe);
		            ReportDocument.SetDataSource(dsNota);
		            crReportViewer.ReportSource = ReportDocument;
		        }
		        else
		        {
		            ReportDocument = new crPrincipal();
		            ReportDocument.SetDataSource(dsNota);
		            crReportViewer.ReportSource = ReportDocument;
		        }
		    }
		    catch (Exception ex)
		    {
		        // Load or binding errors only show a message box; the dataset built above stays
		        // filled.
		        MessageBox.Show(string.Format("Erro ao exibir relatorio. {0}", ex.Message), "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
		    }
		}

		#region Manipulador do Xml

		/// <summary>
		/// Order matters only in that GerarDadosNotaFiscal runs first and sets numeroNF. The pagina
		/// argument is always 1 here.
		/// </summary>
		private void AdicionaNota(XElement dsXml, ushort idNotaFiscal, ushort pagina)
		{
			// A missing InfNfse gives null; the note and provider steps then return early, but the
			// taker and service steps read its children directly.
			XElement nfse = dsXml.Element(XName.Get("InfNfse", "http://www.ginfes.com.br/tipos_v03.xsd"));

			GerarDadosNotaFiscal(nfse, idNotaFiscal, pagina);
			GerarDadosPrestador(nfse, idNotaFiscal);
			GerarDadosTomador(nfse, idNotaFiscal);
			GerarDadosServico(nfse, idNotaFiscal);
		}

		/// <summary>
		/// Each non-empty line of the description becomes one Itens row, with IdServico counting 1,
		/// 2, 3 within the note. A '\r' from CRLF text stays at the end of its line.
		/// </summary>
		private void GerarDadosDescricaoServico(String descricao, ushort idNotaFiscal)
		{
			string[] strInformacao = descricao.Split('\n');

			int idServico = 1;
			foreach (var info in strInformacao)
			{
				if (!string.IsNullOrEmpty(info))
				{
					var row = dsNota.Itens.NewItensRow();
					row.IdNotaFiscal = idNotaFiscal.ToString();
					row.IdServico = idServico.ToString();

					// When SepararDescricaoValor is off, the line is split into text and value;
					// when it is on, the whole line goes into Descriminacao.
					if (!Configuracao.ConfigImpressao.SepararDescricaoValor)
					{
						// Example: "Qt: 2 x Item VlrItem 10,00" gives Descriminacao "Qt: 2 x Item
						// " and DescriminacaoValor " 10,00"; the 7 skips the text "VlrItem".
						if (info.Contains("Qt:"))
						{
							var idx = info.IndexOf("VlrItem");

							if (idx == -1)
							{
								row.Descriminacao = info;
							}
							else
							{
								row.Descriminacao = info.Remove(idx);
								// The argument is a string, so the C format is ignored and the
								// text is copied as is.
								row.DescriminacaoValor = string.Format("{0:C}", info.Substring(idx + 7));
							}
						}
						else if (info.ToLower().Contains("vencimento"))
						{
							// Lines that mention "vencimento" in any case are split at the first
							// '-': the text before goes to the description and the text after goes
							// to the value.
							var idx = info.IndexOf('-');
							if (idx == -1)
							{
								row.Descriminacao = info;
							}
							else
							{
								row.Descriminacao = info.Remove(idx);
								row.DescriminacaoValor = string.Format("{0:C}", info.Substring(idx + 1));
							}
						}
						else
						{
							row.Descriminacao = info;
						}
					}
					else
					{
						row.Descriminacao = info;
					}


					dsNota.Itens.AddItensRow(row);
					idServico++;
				}
			}
		}

		/// <summary>
		/// Adds one Servico row per note, then its Valores row, then the description lines.
		/// IdServico reuses the note id, so the service and its values share the same key.
		/// </summary>
		private void GerarDadosServico(XElement nfse, ushort idNotaFiscal)
		{
			XElement servico = nfse.Element(XName.Get("Servico", "http://www.ginfes.com.br/tipos_v03.xsd"));

			// With no Valores element, no Servico, Valores or Itens rows are added for this note.
			XElement valores = servico.Element(XName.Get("Valores", "http://www.ginfes.com.br/tipos_v03.xsd"));
			if (valores == null)
			{
				return;
			}

			dsDanfe.ServicoRow rowServico = dsNota.Servico.NewServicoRow();

			rowServico.IdNotaFiscal = idNotaFiscal.ToString();
			rowServico.IdServico = idNotaFiscal.ToString();
			rowServico.ItemListaServico = TratarCampo(servico.Element(XName.Get("ItemListaServico", "http://www.ginfes.com.br/tipos_v03.xsd")), TipoCampo.Texto);

			rowServico.CodigoTributacaoMunicipio = TratarCampo(servico.Element(XName.Get("CodigoTributacaoMunicipio", "http://www.ginfes.com.br/tipos_v03.xsd")), TipoCampo.Texto);
			rowServico.DescricaoTributacao = ObterDescricaoTributacao(rowServico.ItemListaServico);

			var codigoCidade = TratarCampo(servico.Element(XName.Get("CodigoMunicipio", "http://www.ginfes.com.br/tipos_v03.xsd")), TipoCampo.NumeroInteiro);
			var nomeCidade = ObterNomeCidade(codigoCidade);

			// Shows the city name when the processor finds one, and falls back to the raw code
			// otherwise.
			rowServico.CodigoMunicipio = string.IsNullOrEmpty(nomeCidade) ? codigoCidade : nomeCidade;

			dsNota.Servico.AddServicoRow(rowServico);

			//Gera Dados dos Valores
			GerarDadosValoresServico(valores, rowServico.IdServico, idNotaFiscal);

			//Gera informacoes sobre o serviço
			var descricao = TratarCampo(servico.Element(XName.Get("Discriminacao", "http://www.ginfes.com.br/tipos_v03.xsd")), TipoCampo.Texto);
			GerarDadosDescricaoServico(descricao, idNotaFiscal);

		}

		/// <summary>
		/// Looks up the description for a service item code in listaAtividades.txt, found in the
		/// application folder and read as ISO-8859-1. It returns an empty string when the file or
		/// the code is missing.
		/// </summary>
		private static string ObterDescricaoTributacao(string codigoTributacao)
		{
			string descricaoTributacao = string.Empty;
			string arquivo = string.Format("{0}{1}", AppDomain.CurrentDomain.BaseDirectory, "listaAtividades.txt");
			if (File.Exists(arquivo))
			{
				using (StreamReader sr = new StreamReader(arquivo, Encoding.GetEncoding("ISO-8859-1")))
				while (!sr.EndOfStream)
				{
					// Lines split on a backslash; a line "A1\t\Texto" gives the parts "A1\t" and
					// "Texto".
					string[] codigos = sr.ReadLine().Split(char.Parse(@"\"));
					// Tabs are removed from the code part before comparing, and there is no break,
					// so when several lines match, the last one wins.
					if (codigos.Length == 2 && codigos[0].Replace("\t", "").Equals(codigoTributacao))
					{
						descricaoTributacao = ConverterCaractersEspeciais(codigos[1].Trim());
					}
				}
			}
			return descricaoTributacao;
		}

		/// <summary>
		/// Every amount is read in en-US form with a dot as the decimal point and written with N2
		/// in the current culture; a missing element becomes "0,00".
		/// </summary>
		private void GerarDadosValoresServico(XContainer nfseServico, string idServico, ushort idNotaFiscal)
		{
			dsDanfe.ValoresRow row = dsNota.Valores.NewValoresRow();

			row.IdNotaFiscal = idNotaFiscal.ToString();
			row.IdServico = idServico;
			row.ValorCofins = TratarCampo(nfseServico.Element(XName.Get("ValorCofins", "http://www.ginfes.com.br/tipos_v03.xsd")), TipoCampo.NumeroValor, "N2");
			row.ValorCsll = TratarCampo(nfseServico.Element(XName.Get("ValorCsll", "http://www.ginfes.com.br/tipos_v03.xsd")), TipoCampo.NumeroValor, "N2");
			row.ValorDeducoes = TratarCampo(nfseServico.Element(XName.Get("ValorDeducoes", "http://www.ginfes.com.br/tipos_v03.xsd")), TipoCampo.NumeroValor, "N2");
			row.ValorInss = TratarCampo(nfseServico.Element(XName.Get("ValorInss", "http://www.ginfes.com.br/tipos_v03.xsd")), TipoCampo.NumeroValor, "N2");
			row.ValorIr = TratarCampo(nfseServico.Element(XName.Get("ValorIr", "http://www.ginfes.com.br/tipos_v03.xsd")), TipoCampo.NumeroValor, "N2");
			row.ValorIss = TratarCampo(nfseServico.Element(XName.Get("ValorIss", "http://www.ginfes.com.br/tipos_v03.xsd")), TipoCampo.NumeroValor, "N2");
			row.ValorIssRetido = TratarCampo(nfseServico.Element(XName.Get("ValorIssRetido", "http://www.ginfes.com.br/tipos_v03.xsd")), TipoCampo.NumeroValor, "N2");
			row.ValorLiquidoNfse = TratarCampo(nfseServico.Element(XName.Get("ValorLiquidoNfse", "http://www.ginfes.com.br/tipos_v03.xsd")), TipoCampo.NumeroValor, "N2");
			row.ValorPis = TratarCampo(nfseServico.Element(XName.Get("ValorPis", "http://www.ginfes.com.br/tipos_v03.xsd")), TipoCampo.NumeroValor, "N2");
			row.ValorServicos = TratarCampo(nfseServico.Element(XName.Get("ValorServicos", "http://www.ginfes.com.br/tipos_v03.xsd")), TipoCampo.NumeroValor, "N2");
			// Only the service total gets the "R$ " prefix, for example "R$ 1.500,00" under a
			// pt-BR culture.
			row.ValorServicos = String.Format("R$ {0}", row.ValorServicos);
			row.DescontoCondicionado = TratarCampo(nfseServico.Element(XName.Get("DescontoCondicionado", "http://www.ginfes.com.br/tipos_v03.xsd")), TipoCampo.NumeroValor, "N2");
			row.DescontoIncondicionado = TratarCampo(nfseServico.Element(XName.Get("DescontoIncondicionado", "http://www.ginfes.com.br/tipos_v03.xsd")), TipoCampo.NumeroValor, "N2");
			row.BaseCalculo = TratarCampo(nfseServico.Element(XName.Get("BaseCalculo", "http://www.ginfes.com.br/tipos_v03.xsd")), TipoCampo.NumeroValor, "N2");

			#region [ Calcula Aliquota ]

			var aliquotaXml = nfseServico.Element(XName.Get("Aliquota", "http://www.ginfes.com.br/tipos_v03.xsd"));
			var aliquotaStr = aliquotaXml == null ? string.Empty : aliquotaXml.Value;

			// Rates with more than two decimals are taken as fractions. Example: "0.0500" times
			// 100 gives "5.00", written with f2 in the current culture.
			var valoresAliquota = aliquotaStr.Split('.');
			if (valoresAliquota.Length == 2 && valoresAliquota[1].Length > 2)
			{
				if (valoresAliquota[1].Length > 2)
				{
					decimal novaAliquota;
					if (!decimal.TryParse(aliquotaStr, out novaAliquota))
					{
						row.Aliquota = aliquotaStr;
					}
					else
					{
						// If the current culture cannot parse the text, the raw rate string is
						// kept as it is.
						row.Aliquota = string.Format("{0:f2}", decimal.Parse(aliquotaStr, new CultureInfo("en-US")) * 100);
					}
				}
			}
			else
			{
				// Any other rate (no dot, or at most two decimals) is formatted like the other values, as N2.
				row.Aliquota = TratarCampo(nfseServico.Element(XName.Get("Aliquota", "http://www.ginfes.com.br/tipos_v03.xsd")), TipoCampo.NumeroValor, "N2"); ;
			}

			#endregion [ Calcula Aliquota ]

			row.OutrasRetencoes = TratarCampo(nfseServico.Element(XName.Get("OutrasRetencoes", "http://www.ginfes.com.br/tipos_v03.xsd")), TipoCampo.NumeroValor, "N2");

			dsNota.Valores.AddValoresRow(row);
		}

		/// <summary>
		/// Adds the NotaFiscal row with its page and the IdentificacaoNF row. Returns without
		/// adding anything, and without changing numeroNF, when nfse is null.
		/// </summary>
		private void GerarDadosNotaFiscal(XContainer nfse, int idNotaFiscal, ushort numeroPagina)
		{
			if (nfse == null)
			{
				return;
			}

			//Adiciona informações da Nota Fiscal
			dsDanfe.NotaFiscalRow notaFiscalRow = dsNota.NotaFiscal.NewNotaFiscalRow();

			notaFiscalRow.IdNotaFiscal = idNotaFiscal.ToString();
			notaFiscalRow.Pagina = numeroPagina.ToString();

			dsNota.NotaFiscal.AddNotaFiscalRow(notaFiscalRow);

			//Adiciona identificador da Nota Fiscal
			dsDanfe.IdentificacaoNFRow idNFRow = dsNota.IdentificacaoNF.NewIdentificacaoNFRow();

			idNFRow.IdNotaFiscal = idNotaFiscal.ToString();
			idNFRow.Numero = TratarCampo(nfse.Element(XName.Get("Numero", "http://www.ginfes.com.br/tipos_v03.xsd")), TipoCampo.NumeroInteiro);
			// ProcessarNotas uses this value to build the PDF file name for this note.
			numeroNF = idNFRow.Numero;
			idNFRow.CodigoVerificacao = TratarCampo(nfse.Element(XName.Get("CodigoVerificacao", "http://www.ginfes.com.br/tipos_v03.xsd")), TipoCampo.NumeroInteiro);
			idNFRow.DataEmissao = TratarCampo(nfse.Element(XName.Get("DataEmissao", "http://www.ginfes.com.br/tipos_v03.xsd")), TipoCampo.Data, "dd/MM/yyyy");
			idNFRow.RegimeEspecialTributacao = TratarCampo(nfse.Element(XName.Get("RegimeEspecialTributacao", "http://www.ginfes.com.br/tipos_v03.xsd")), TipoCampo.NumeroInteiro);
			idNFRow.OptanteSimplesNacional = TratarCampo(nfse.Element(XName.Get("OptanteSimplesNacional", "http://www.ginfes.com.br/tipos_v03.xsd")), TipoCampo.NumeroInteiro);
			idNFRow.IncentivadorCultural = TratarCampo(nfse.Element(XName.Get("IncentivadorCultural", "http://www.ginfes.com.br/tipos_v03.xsd")), TipoCampo.NumeroInteiro);

			// Series, type, RPS number and operation type are filled only when IdentificacaoRps is
			// present.
			var identificacaoRps = nfse.Element(XName.Get("IdentificacaoRps", "http://www.ginfes.com.br/tipos_v03.xsd"));
			if (identificacaoRps != null)
			{
				idNFRow.Serie = TratarCampo(identificacaoRps.Element(XName.Get("Serie", "http://www.ginfes.com.br/tipos_v03.xsd")), TipoCampo.Texto);
				idNFRow.Tipo = TratarCampo(identificacaoRps.Element(XName.Get("Tipo", "http://www.ginfes.com.br/tipos_v03.xsd")), TipoCampo.NumeroInteiro);
				idNFRow.NumeroRps = TratarCampo(identificacaoRps.Element(XName.Get("Numero", "http://www.ginfes.com.br/tipos_v03.xsd")), TipoCampo.NumeroInteiro);
				var naturezaOperacao = TratarCampo(nfse.Element(XName.Get("NaturezaOperacao", "http://www.ginfes.com.br/tipos_v03.xsd")), TipoCampo.NumeroInteiro);
				idNFRow.IdNaturezaOperacao = naturezaOperacao;
				idNFRow.NaturezaOperacao = ObterNaturezaOperacao(naturezaOperacao);
			}
			
			var competencia = TratarCampo(nfse.Element(XName.Get("Competencia", "http://www.ginfes.com.br/tipos_v03.xsd")), TipoCampo.Texto);
			// Only six-character values are rearranged, with the last two characters moved to the
			// front: "123456" becomes "56/1234". Any other length leaves the field empty.
			idNFRow.Competencia = competencia.Length == 6 ? $"{competencia.Substring(4, 2)}/{competencia.Substring(0, 4)}" : string.Empty;

			dsNota.IdentificacaoNF.AddIdentificacaoNFRow(idNFRow);
		}

		/// <summary>
		/// Builds the single Prestador row for the note, including the logo bytes, which are loaded
		/// again from disk for each note.
		/// </summary>
		private void GerarDadosPrestador(XContainer elementoNFse, ushort idNotaFiscal)
		{
			if (elementoNFse == null)
			{
				return;
			}

			//Adiciona dados do prestador
			XElement prestador = elementoNFse.Element(XName.Get("PrestadorServico", "http://www.ginfes.com.br/tipos_v03.xsd"));

			XElement identificacao = prestador.Element(XName.Get("IdentificacaoPrestador", "http://www.ginfes.com.br/tipos_v03.xsd"));
			XElement enderecoPrestador = prestador.Element(XName.Get("Endereco", "http://www.ginfes.com.br/tipos_v03.xsd"));
			XElement contato = prestador.Element(XName.Get("Contato", "http://www.ginfes.com.br/tipos_v03.xsd"));

			dsDanfe.PrestadorRow row = dsNota.Prestador.NewPrestadorRow();

			row.IdNotaFiscal = idNotaFiscal.ToString();
			row.Imagem = ObtemImagem();
			row.RazaoSocial = TratarCampo(prestador.Element(XName.Get("RazaoSocial", "http://www.ginfes.com.br/tipos_v03.xsd")), TipoCampo.Texto);
			row.Cnpj = TratarCampo(identificacao.Element(XName.Get("Cnpj", "http://www.ginfes.com.br/tipos_v03.xsd")), TipoCampo.NumeroInteiro, "D14", "##.###.###/####-##");
			row.InscricaoMunicipal = TratarCampo(identificacao.Element(XName.Get("InscricaoMunicipal", "http://www.ginfes.com.br/tipos_v03.xsd")), TipoCampo.NumeroInteiro);
			row.Endereco = TratarCampo(enderecoPrestador.Element(XName.Get("Endereco", "http://www.ginfes.com.br/tipos_v03.xsd")), TipoCampo.Texto);
			row.Bairro = TratarCampo(enderecoPrestador.Element(XName.Get("Bairro", "http://www.ginfes.com.br/tipos_v03.xsd")), TipoCampo.Texto);
			row.Cep = TratarCampo(enderecoPrestador.Element(XName.Get("Cep", "http://www.ginfes.com.br/tipos_v03.xsd")), TipoCampo.NumeroInteiro, "D8", "##.###-###");
			row.Numero = TratarCampo(enderecoPrestador.Element(XName.Get("Numero", "http://www.ginfes.com.br/tipos_v03.xsd")), TipoCampo.NumeroInteiro);

			var codigoCidade = TratarCampo(enderecoPrestador.Element(XName.Get("CodigoMunicipio", "http://www.ginfes.com.br/tipos_v03.xsd")), TipoCampo.NumeroInteiro);
			// The city comes from the processor's own provider setting, not from the
			// CodigoMunicipio in the XML.
			row.CodMunicipio = Processador.ObterCidadePrestador();
			row.Uf = TratarCampo(enderecoPrestador.Element(XName.Get("Uf", "http://www.ginfes.com.br/tipos_v03.xsd")), TipoCampo.Texto);
			
			// The try blocks cover a missing Contato element: calling Element on null throws, and
			// the field then becomes empty.
			try
			{
				var telefone = contato.Element(XName.Get("Telefone", "http://www.ginfes.com.br/tipos_v03.xsd"));
				// D10 pads to at least ten digits before masking, and the mask follows the raw
				// length: 11 digits get the mobile pattern "## #####-####".
				row.Telefone = TratarCampo(telefone, TipoCampo.NumeroInteiro, "D10", telefone != null && telefone.Value.Length == 11 ? "## #####-####" : "## ####-####");
			}
			catch (Exception)
			{
				row.Telefone = string.Empty;
			}
			try
			{
				row.Email = TratarCampo(contato.Element(XName.Get("Email", "http://www.ginfes.com.br/tipos_v03.xsd")), TipoCampo.Texto);
			}
			catch (Exception)
			{
				row.Email = string.Empty;
			}
			// An empty e-mail falls back to the configured sender address.
			if (string.IsNullOrEmpty(row.Email))
			{
				//Email
				row.Email = Configuracao.ConfigImpressao.ConfigEmail.EmailRemetente;
			}


			dsNota.Prestador.AddPrestadorRow(row);
		}

		/// <summary>
		/// Returns without a Tomador row when TomadorServico is missing. Identification parts are
		/// read with null checks, but Endereco is read directly.
		/// </summary>
		private void GerarDadosTomador(XContainer elementNFse, ushort idNotaFiscal)
		{
			//Identifica o elemento do Tomador
			XElement tomador = elementNFse.Element(XName.Get("TomadorServico", "http://www.ginfes.com.br/tipos_v03.xsd"));

			if (tomador == null)
			{
				return;
			}
			//Identifica o elemento do tomador do documento selecionado.
			XElement identificacao = tomador.Element(XName.Get("IdentificacaoTomador", "http://www.ginfes.com.br/tipos_v03.xsd"));
			XElement cpfCnpj = identificacao?.Element(XName.Get("CpfCnpj", "http://www.ginfes.com.br/tipos_v03.xsd"));
			XElement elementoEndereco = tomador.Element(XName.Get("Endereco", "http://www.ginfes.com.br/tipos_v03.xsd"));
			XElement contato = tomador.Element(XName.Get("Contato", "http://www.ginfes.com.br/tipos_v03.xsd"));

			dsDanfe.TomadorRow row = dsNota.Tomador.NewTomadorRow();

			row.IdNotaFiscal = idNotaFiscal.ToString();
			row.InscricaoMunicipal = TratarCampo(identificacao?.Element(XName.Get("InscricaoMunicipal", "http://www.ginfes.com.br/tipos_v03.xsd")), TipoCampo.NumeroInteiro);
			row.RazaoSocial = TratarCampo(tomador.Element(XName.Get("RazaoSocial", "http://www.ginfes.com.br/tipos_v03.xsd")), TipoCampo.Texto);
			// Uses the CPF mask unless a Cnpj element exists; with no identification at all, the
			// field becomes "0".
			if (cpfCnpj?.Element(XName.Get("Cnpj", "http://www.ginfes.com.br/tipos_v03.xsd")) == null)
			{
				XElement cpf = cpfCnpj?.Element(XName.Get("Cpf", "http://www.ginfes.com.br/tipos_v03.xsd"));
				row.CNPJ_CPF = TratarCampo(cpf, TipoCampo.NumeroInteiro, "D11", "###.###.###-##");
			}
			else
			{
				var cnpj = cpfCnpj.Element(XName.Get("Cnpj", "http://www.ginfes.com.br/tipos_v03.xsd"));
				row.CNPJ_CPF = TratarCampo(cnpj, TipoCampo.NumeroInteiro, "D14", "##.###.###/####-##");
			}

			row.Endereco = TratarCampo(elementoEndereco.Element(XName.Get("Endereco", "http://www.ginfes.com.br/tipos_v03.xsd")), TipoCampo.Texto);
			row.Numero = TratarCampo(elementoEndereco.Element(XName.Get("Numero", "http://www.ginfes.com.br/tipos_v03.xsd")), TipoCampo.NumeroInteiro);
			row.Complemento = TratarCampo(elementoEndereco.Element(XName.Get("Complemento", "http://www.ginfes.com.br/tipos_v03.xsd")), TipoCampo.Texto);
			row.Bairro = TratarCampo(elementoEndereco.Element(XName.Get("Bairro", "http://www.ginfes.com.br/tipos_v03.xsd")), TipoCampo.Texto);
			row.Cep = TratarCampo(elementoEndereco.Element(XName.Get("Cep", "http://www.ginfes.com.br/tipos_v03.xsd")), TipoCampo.NumeroInteiro, "D8", "##.###-###");

			var codigoCidade = TratarCampo(elementoEndereco.Element(XName.Get("CodigoMunicipio", "http://www.ginfes.com.br/tipos_v03.xsd")), TipoCampo.NumeroInteiro);
			var nomeCidade = ObterNomeCidade(codigoCidade);

			row.CodMunicipio = string.IsNullOrEmpty(nomeCidade) ? codigoCidade : nomeCidade;

			if (contato != null)
			{
				if (contato.Element(XName.Get("Telefone", "http://www.ginfes.com.br/tipos_v03.xsd")) != null)
				{
					if (contato.Element(XName.Get("Telefone", "http://www.ginfes.com.br/tipos_v03.xsd")).Value.Length == 11)
					{
						// TipoCampo.Texto has no case in TratarCampo's switch, so "D11" is ignored
						// and only the digit mask is applied.
						row.Telefone = TratarCampo(contato.Element(XName.Get("Telefone", "http://www.ginfes.com.br/tipos_v03.xsd")), TipoCampo.Texto, "D11", "## #####-####");
					}
					else
					{
						row.Telefone = TratarCampo(contato.Element(XName.Get("Telefone", "http://www.ginfes.com.br/tipos_v03.xsd")), TipoCampo.Texto, "D10", "## ####-####");
					}
				}

				row.Email = TratarCampo(contato.Element(XName.Get("Email", "http://www.ginfes.com.br/tipos_v03.xsd")), TipoCampo.Texto);
			}

			row.Uf = TratarCampo(elementoEndereco.Element(XName.Get("Uf", "http://www.ginfes.com.br/tipos_v03.xsd")), TipoCampo.Texto);

			dsNota.Tomador.AddTomadorRow(row);
		}

		/// <summary>
		///  Retornar o elemento da NFSe contido no arquivo XML.
		/// </summary>
		/// <returns>retorna o elemento da NFSe.</returns>
		private static XElement ObterDataSet(string arquivoDanfe)
		{
			// DTD processing is prohibited and no resolver is set, so the reader does not fetch
			// external entities.
			var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
			using (var reader = XmlReader.Create(arquivoDanfe, settings))
			{
				return LayoutGinfes.ObterElementoNFse(XDocument.Load(reader));
			}
		}

		#endregion

		/// <summary>
		/// Formatar determinado valor.
		/// </summary>
		/// <param name="valor">Valor.</param>
		/// <param name="mascara">Máscara.</param>
		/// <returns>Retorna valor formatado.</returns>
		private static string Formatar(string valor, string mascara)
		{
			// Example: "12345678" with mask "##.###-###" gives "12.345-678". Only the digits of
			// the value are kept.
			StringBuilder dado = new StringBuilder();

			// remove caracteres nao numericos
			foreach (char c in valor)
			{
				if (char.IsNumber(c))
					dado.Append(c);
			}

			// pega cada caractere da máscara
			int indMascara = mascara.Length;
			// Walks the mask from the right and uses up one digit for each '#' until the digits or
			// the mask run out. Leading mask characters with no digit left for them are dropped:
			// "123" with "##.###-###" gives just "123".
			int indCampo = dado.Length;

			// insere os caracteres no campo
			while ((indCampo > 0) && (indMascara > 0))
			{
				if (mascara[--indMascara] == '#')
				{
					indCampo--;
				}
			}

			StringBuilder saida = new StringBuilder();

			// desloca se possivel
			for (; indMascara < mascara.Length; indMascara++)
			{
				// Copies from the stop point to the end of the mask, putting the digits in order
				// where '#' appears and literal characters elsewhere.
				saida.Append((mascara[indMascara] == '#') ? dado[indCampo++] : mascara[indMascara]);
			}

			return saida.ToString();
		}

		/// <summary>
		/// Buscar nome da cidade atraves atraves de um codigo, utilizado processador padrão.
		/// </summary>
		/// <param name="codCidade">Código da Cidade.</param>
		/// <returns>Nome da Cidade.</returns>
		public string ObterNomeCidade(string codCidade)
		{
			// Null or empty codes are returned unchanged.
			if (string.IsNullOrEmpty(codCidade))
			{
				return codCidade;
			}

			// Codes of one or two characters throw. A missing element read as NumeroInteiro
			// arrives here as "0", so it takes this branch.
			if (codCidade.Length <= 2)
			{
				throw new ApplicationException("Erro ao obter o nome da cidade atraves do codigo do municipio. Tamanho do código é menor do que 2 digitos.");
			}
			else if (codCidade.Length == 7)
			{
				return Processador.ObterCidade(codCidade);
			}
			else
			{
				// Shorter or longer codes are rebuilt as two prefix characters plus the rest
				// padded to five: "12345" becomes "12" + "00345" = "1200345".
				var ufCodigo = codCidade.Substring(0, 2);
				var codigoMunicipio = codCidade.Substring(2).PadLeft(5, '0');
				var cidade = ufCodigo + codigoMunicipio;
				return Processador.ObterCidade(cidade);
			}
		}

		/// <summary>
		/// Realiza a impressão tradas nos campos encontrados em determinado arquivo XML.
		/// </summary>
		/// <param name="elemento">Elemento contendo as informações.</param>
		/// <param name="tipo">Tipo do campo. <see cref="TipoCampo"/>.</param>
		/// <param name="formatacao">Formatação utilizada no campo.</param>
		/// <returns></returns>
		private static string TratarCampo(XElement elemento, TipoCampo tipo, string formatacao)
		{
			return TratarCampo(elemento, tipo, formatacao, null);
		}

		/// <summary>
		/// Realiza a impressão tradas nos campos encontrados em determinado arquivo XML.
		/// </summary>
		/// <param name="elemento">Elemento contendo as informações.</param>
		/// <param name="tipo">Tipo do campo. <see cref="TipoCampo"/>.</param>
		/// <returns></returns>
		private static string TratarCampo(XElement elemento, TipoCampo tipo)
		{
			return TratarCampo(elemento, tipo, null);
		}

		/// <summary>
		/// Realiza a impressão tradas nos campos encontrados em determinado arquivo XML.
		/// </summary>
		/// <param name="elemento">Elemento contendo as informações.</param>
		/// <param name="tipo">Tipo do campo. <see cref="TipoCampo"/>.</param>
		/// <param name="formatacao">Formatação utilizada no campo.</param>
		/// <param name="mascara">Máscara utilizada no campo.</param>
		/// <returns></returns>
		private static string TratarCampo(XElement elemento, TipoCampo tipo, string formatacao, string mascara)
		{
			// Empty or missing values return a default by type: "0" for NumeroInteiro, "0,00" for
			// NumeroValor, and an empty string otherwise. The default is returned before any
			// format or mask is applied.
			string valorCampo = elemento == null ? string.Empty : elemento.Value;

			if (string.IsNullOrEmpty(valorCampo))
			{
				if (tipo == TipoCampo.NumeroInteiro)
				{
					return "0";
				}
				else if (tipo == TipoCampo.NumeroValor)
				{
					return "0,00";
				}
				else
				{
					return string.Empty;
				}
			}

			string novoValor = valorCampo;

			// aplica formatação, caso exista
			if (!string.IsNullOrEmpty(formatacao))
			{
				// A format string only matters for Data, NumeroInteiro and NumeroValor; Texto
				// values skip the switch.
				switch (tipo)
				{
					case TipoCampo.Data:
						novoValor = string.IsNullOrEmpty(novoValor) ? string.Empty : novoValor;
						// The date is parsed with the current culture and written with the given
						// pattern, for example "dd/MM/yyyy".
						novoValor = (Convert.ToDateTime(novoValor)).ToString(formatacao);
						break;
					case TipoCampo.NumeroInteiro:
						novoValor = string.IsNullOrEmpty(novoValor) ? "0" : novoValor;
						novoValor = (Convert.ToInt64(novoValor)).ToString(formatacao);
						break;
					case TipoCampo.NumeroValor:
						novoValor = string.IsNullOrEmpty(novoValor) ? "0" : novoValor;
						// Input is read in en-US form, so "1500.5" with N2 becomes "1.500,50"
						// under a pt-BR current culture.
						novoValor = (Convert.ToDecimal(novoValor, new CultureInfo("en-US"))).ToString(formatacao);
						break;
				}
			}

			// A masked value goes through Formatar, which keeps only digits, so entity unescaping
			// is needed only on the other branch.
			if (!string.IsNullOrEmpty(mascara))
			{
				novoValor = Formatar(novoValor, mascara);
			}
			else
			{
				novoValor = ConverterCaractersEspeciais(novoValor);
			}

			return novoValor;
		}

		/// <summary>
		/// Metódo que converte determinados caracteres especiais em formatados.
		/// </summary>
		/// <param name="valor"></param>
		/// <returns></returns>
		private static string ConverterCaractersEspeciais(string valor)
		{
			string resultado = string.Empty;
			// Only these named and numeric entities are replaced, one after another in this order.
			return valor.Replace("&amp;", "&")
				.Replace("&lt;", "<")
				.Replace("&gt;", ">")
				.Replace("&apos;", "'")
				.Replace("&quot;", "\"")
				.Replace("&#34;", "\"");
		}

		/// <summary>
		/// Exporta em PDF cada nota processada.
		/// </summary>
		private void ProcessarNotaParaExportacao()
		{
			// Runs on the background thread. Each note's errors are caught separately, so one
			// failed PDF does not stop the rest; the outer catch handles failures such as a change
			// to the dictionary while it is being read.
			try
			{
				if (Configuracao.ConfigImpressao.HabilitarExportacaoPdf)
				{
					foreach (var nota in ListaNotasPdf)
					{
						try
						{
							ExportarPdf(nota.Key, nota.Value);
							LimparMemoria();
						}
						catch (Exception ex)
						{
							// The message includes the note id and the inner exception message, or
							// the stack trace when there is no inner exception.
							var message = $"Erro ao gerar o pdf: nota: {nota.Key}{Environment.NewLine}{ex.Message} {(ex.InnerException != null ? ex.InnerException.Message : ex.StackTrace)}";
							if (OnErro != null)
							{
								OnErro(message);
							}
						}
					}

				}
			}
			catch (Exception ex)
			{
				
				var message = ex.Message;
				if (OnErro != null)
				{
					OnErro(message);
				}
			}
		}

		private void ExportarPdf(Int32 idNota, string nomeArquivo)
		{
			// Sets up a PDF export to a disk file at the given path; an existing file at that path
			// is written through the report engine.
			ExportOptions exportOpts = new ExportOptions();
			DiskFileDestinationOptions diskFileDestinationOptions = ExportOptions.CreateDiskFileDestinationOptions();

			exportOpts.ExportFormatType = ExportFormatType.PortableDocFormat;
			exportOpts.ExportDestinationType = ExportDestinationType.DiskFile;

			diskFileDestinationOptions.DiskFileName = nomeArquivo;
			exportOpts.ExportDestinationOptions = diskFileDestinationOptions;

			// cria um novo dataset com apenas a nota fiscal informada e exporta
			dsDanfe newDs = CriarDataSet(idNota);
			// Builds a report for a dataset filtered to this one note and disposes it right after
			// the export.
			using (var oRpt = GerarExportacaoReport(newDs))
				oRpt.Export(exportOpts);
		}

		private string GerarNomeArquivoPdf(string nomeArquivoCompleto)
		{
			var idxPonto = nomeArquivoCompleto.LastIndexOf('.');
			var idxBarra = nomeArquivoCompleto.LastIndexOf("\\");

			var nomeArquivo = nomeArquivoCompleto.Substring(idxBarra, idxPonto - idxBarra);
			return Configuracao.ConfigImpressao.CaminhoArquivoExportacao + nomeArquivo + ".pdf";
		}

		/// <summary>
		/// Cria um dataset 
		/// </summary>
		/// <param name="idNotaFiscal">Id da nota fiscal.</param>
		/// <returns></returns>
		private dsDanfe CriarDataSet(int idNotaFiscal)
		{
			// DataSet.Copy takes the data as well as the structure, so the DsNotaFiscal helpers
			// read a snapshot instead of the dsNota the form is showing.
			var dsCopia = dsNota.Copy() as dsDanfe;
			var newDs = new dsDanfe();

			DsNotaFiscal.GerarTabelaNotaFiscal(newDs, dsCopia, idNotaFiscal);
			DsNotaFiscal.GerarTabelaIdentificador(newDs, dsCopia, idNotaFiscal);
			DsNotaFiscal.GerarTabelaPrestador(newDs, dsCopia, idNotaFiscal);
			DsNotaFiscal.GerarTabelaServico(newDs, dsCopia, idNotaFiscal);
			DsNotaFiscal.GerarTabelaTomador(newDs, dsCopia, idNotaFiscal);

			return newDs;
		}

		/// <summary>
		/// Gerar informações do relatório que será utilizado na exportação.
		/// </summary>
		private ReportDocument GerarExportacaoReport(dsDanfe dsNota)
		{
			// Same layout rule as ProcessarNotas. The caller owns the returned document and must
			// dispose it.
			if (!string.IsNullOrEmpty(Configuracao.ConfigImpressao.LayoutPersonalizado) && File.Exists(Configuracao.ConfigImpressao.LayoutPersonalizado))
			{
				ReportDocument reportDocument = new ReportDocument();
				reportDocument.Load(Configuracao.ConfigImpressao.LayoutPersonalizado, OpenReportMethod.OpenReportByDefault);
				reportDocument.SetDataSource(dsNota);
				return reportDocument;
			}
			else
			{
				ReportDocument reportDocument = new crPrincipal();
				reportDocument.SetDataSource(dsNota);
				return reportDocument;
			}
		}
		
		/// <summary>
		/// Obter Logotipo
		/// </summary>
		/// <returns></returns>
		private byte[] ObtemImagem()
		{
			try
			{
				byte[] byteArray = null;

				// Returns null when no logo is configured or it cannot be loaded. The image is
				// disposed after it is saved as JPEG bytes, which releases its lock on the file.
				using (var image = ObterLogotipo())
				{
					if (image != null)
					{
						using (MemoryStream ms = new MemoryStream())
						{
							image.Save(ms, ImageFormat.Jpeg);
							byteArray = ms.ToArray();
						}
					}
				}

				return byteArray;
			}
			catch (Exception ex)
			{
				throw new Exception(string.Format("Erro ao obter logo da Empresa: {0} - {1}", ex.Message, "StackTrace"));
			}
		}

		/// <summary>
		/// Retorna imagem do logotipo da empresa prestadora.
		/// </summary>
		/// <returns></returns>
		private Image ObterLogotipo()
		{
			Image imgLogotipo = null;
			if (!string.IsNullOrEmpty(Configuracao.ConfigImpressao.CaminhoLogotipo))
			{
				try
				{
					// Any load failure, such as a missing file or an invalid image, returns null
					// instead of throwing.
					imgLogotipo = Image.FromFile(Configuracao.ConfigImpressao.CaminhoLogotipo);
				}
				catch (Exception)
				{
					return null;
				}
			}
			return imgLogotipo;
		}

		private string ObterNaturezaOperacao(string codigo)
		{
			switch (codigo)
			{
				case "1":
					return "Tributação no município";
				case "2":
					return "Tributação fora do município";
				case "3":
					return "Isenção";
				case "4":
					return "Imune";
				case "5":
					return "Exigibilidade suspensa por decisão judicial";
				case "6":
					return "Exigibilidade suspensa por procedimento administrativo";
				// Unknown or empty codes get the same text as code "1".
				default:
					return "Tributação no município";
			}
		}

		private void FormImpressao_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Releases the displayed report's engine resources when the form closes.
			ReportDocument?.Dispose();
		}

		/// <summary>
		/// Win32 call; passing -1 for both sizes asks Windows to trim the process working set.
		/// </summary>
		[DllImport("kernel32.dll")]
		static extern int SetProcessWorkingSetSize(IntPtr process,
		   int minimumWorkingSetSize, int maximumWorkingSetSize);

		private static void LimparMemoria()
		{
			// Runs a collection, waits for finalizers, then collects again so objects freed by
			// those finalizers are reclaimed; LimparMemoria is called after each PDF export.
			GC.Collect();
			GC.WaitForPendingFinalizers();
			GC.Collect();

			// The working-set call is made only on NT-family platforms, where kernel32 offers it.
			if (Environment.OSVersion.Platform == PlatformID.Win32NT)
			{
				SetProcessWorkingSetSize(Process.GetCurrentProcess().Handle,
				                         -1, -1);
			}
			
		}
	}
}
