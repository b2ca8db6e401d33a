/*
 * Holds the per-company system settings: which of the two systems is in use, company code and
 * name, note series, and flags for what appears on the service note and how RPS numbers are
 * produced. TipoProcessador turns the system type into a marker type, and Validar applies the
 * rules for that type. Every stored field goes through XmlSerializer, and XmlEnum fixes the enum
 * text where it is given.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ManagerNFSe.Modelo.Dto
{
    [XmlRoot()]
    public class Sistema
    {
        /// <summary>
        /// Backing field for ConsiderarLocalPrestacaoCidadePrestador; the property adds no logic of
        /// its own.
        /// </summary>
        private bool considerarLocalPrestacaoCidadePrestador;

        public Sistema()
        {
            this.MensagemValidacao = new List<string>();
        }

        [XmlIgnore()]
        public List<string> MensagemValidacao { get; set; }

        /// <summary>
        /// Defaults to Ixvinia2003, the zero member, so a new configuration is checked by
        /// Ixvinia2003's rules.
        /// </summary>
        [XmlElement()]
        public TipoSistema Tipo { get; set; }

        /// <summary>
        /// Derived from Tipo; it has no setter, and unknown values map to Ixvinia2003.
        /// </summary>
        [XmlElement()]
        public Type TipoProcessador
        {
            get
            {
                switch (this.Tipo)
                {
                    case TipoSistema.Ixvinia2003: return typeof(Ixvinia2003);
                    case TipoSistema.RsNet: return typeof(RsNet);
                    default: return typeof(Ixvinia2003);
                }
            }
        }

        [XmlElement()]
        public int Empresa { get; set; }

        /// <summary>
        /// Also the key the master collection uses to find, remove and select configurations.
        /// </summary>
        [XmlElement()]
        public string NomeEmpresa { get; set; }

        [XmlElement()]
        public string SerieNota { get; set; }

        [XmlElement()]
        public bool IncluirObservacaoNota { get; set; }

        [XmlElement()]
        public string DescricaoFixaServico { get; set; }

        [XmlIgnore()]
        public bool ValorTotalComoBase
        {
            // True whenever a fixed service description is set. The value is derived and not
            // stored in the XML.
            get { return !string.IsNullOrEmpty(this.DescricaoFixaServico); }
        }

        [XmlElement()]
        public bool SincronizarNumeroNotaAoTratar { get; set; }

        [XmlElement()]
        public bool ExibirCondicaoPagamento { get; set; }

        [XmlElement()]
        public bool ExibirPrecoServico { get; set; }

        [XmlElement()]
        public bool ExibirNumeroPedido { get; set; }

        [XmlElement()]
        public bool NaoExibirValoresPisCofins { get; set; }

        [XmlElement()]
        public bool PermitirEnvioMultiplasNotas { get; set; }

        [XmlElement()]
        public bool TributacaoMunicipioPessoaJuridica { get; set; }

        [XmlElement()]
        public bool ExibirVendedorInterno { get; set; }
        
        [XmlElement()]
        public bool ExibirVendedorExterno { get; set; }

        [XmlElement()]
        public bool ExibirPlacaKmVeiculo { get; set; }

        /// <summary>
        /// Starts at Indefinido, which Validar rejects for Ixvinia2003, so it has to be chosen
        /// explicitly.
        /// </summary>
        [XmlElement()]
        public LocalPrestacao CidadePrestacaoServico { get; set; }

        [XmlElement()]
        public bool ConsiderarLocalPrestacaoCidadePrestador
        {
            get { return considerarLocalPrestacaoCidadePrestador; }
            set { considerarLocalPrestacaoCidadePrestador = value; }
        }

        [XmlElement()]
        public int TempoRespostaRSNET { get; set; }

        [XmlElement()]
        public bool ExibirCodEntidadeTomador { get; set; }

        [XmlElement()]
        public TipoGeracaoRps ModoGeracaoRps { get; set; }

        [XmlElement()]
        public bool ExibirNumeroPedidoCliente { get; set; }

        /// <summary>
        /// The required fields depend on the system type: Ixvinia2003 needs company code, series and
        /// service location, and RsNet needs only the name.
        /// </summary>
        public bool Validar()
        {
            MensagemValidacao.Clear();

            // A Tipo outside the two known values gets no checks and passes.
            if (Tipo == TipoSistema.Ixvinia2003)
            {
                if (Empresa <= 0)
                    MensagemValidacao.Add("É preciso informar o código númerico da empresa mestre");

                if (string.IsNullOrEmpty(SerieNota))
                    MensagemValidacao.Add("É preciso informar a serie das notas fiscais de serviço");

                if (CidadePrestacaoServico == LocalPrestacao.Indefinido)
                    MensagemValidacao.Add("É preciso informar qual cidade(Prestador ou Tomador) será considerada o local da prestação de serviço");
            }
            else if (Tipo == TipoSistema.RsNet)
            {
                if (string.IsNullOrEmpty(this.NomeEmpresa))
                    MensagemValidacao.Add("É preciso informar o Nome da Empresa");
            }

            return MensagemValidacao.Count == 0 ? true : false;
        }

        /// <summary>
        /// The XmlEnum names fix the stored text, so renaming a member leaves existing files
        /// readable, but changing a Name breaks them.
        /// </summary>
        public enum TipoSistema : int
        {
            [XmlEnum(Name = "Ixvinia2003")]
            Ixvinia2003 = 0,
            [XmlEnum(Name = "RsNet")]
            RsNet = 1
        }

        /// <summary>
        /// Defaults to SequenciaRps, the zero member, when the element is absent from the XML.
        /// </summary>
        public enum TipoGeracaoRps : int
        {
            [XmlEnum(Name = "SequenciaRps")]
            SequenciaRps = 0,
            [XmlEnum(Name = "NumDocumento")]
            NumDocumento = 1,
            [XmlEnum(Name = "CodControle")]
            CodControle = 2
        }

        /// <summary>
        /// There are no XmlEnum attributes here, so the member names themselves are stored and
        /// renaming one breaks files already written.
        /// </summary>
        public enum LocalPrestacao
        {
            Indefinido,
            Prestador,
            Tomador
        }
    }
}
