/*
 * Plain carrier for one invoice, with no logic of its own.
 */
using System;

namespace ManagerNFSe.Modelo.Dto
{
    /// <summary>
    /// An invoice as the screens list it and as it is read back from an NFS-e.
    /// </summary>
    public class NotaPesquisaDto
    {
        public int Empresa { get; set; }

        public int TipoControle { get; set; }

        public int CodControle { get; set; }

        /// <summary>
        /// When read from an NFS-e, this holds the RPS number.
        /// </summary>
        public int NumeroNota { get; set; }

        public int NumeroRpsGerado { get; set; }

        /// <summary>
        /// When read from an NFS-e, this holds the NFS-e's own number.
        /// </summary>
        public int NumeroNotaServico { get; set; }

        public string Serie { get; set; }

        public DateTime DataMovimento { get; set; }

        public double ValorTotal { get; set; }

        public string Tomador { get; set; }

        /// <summary>
        /// When read from an NFS-e, this holds its verification code.
        /// </summary>
        public string ChaveAcesso { get; set; }

        /// <summary>
        /// Holds the CPF when the NFS-e has no CNPJ.
        /// </summary>
        public string CNPJTomador { get; set; }

        public string EmailTomador { get; set; }

        public string CodigoCnae { get; set; }

        public int Status { get; set; }

        public string Protocolo { get; set; }

        /// <summary>
        /// The full XML that the fields were read from.
        /// </summary>
        public string Xml { get; set; }
    }
}
