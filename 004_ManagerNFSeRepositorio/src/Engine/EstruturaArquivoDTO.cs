/*
 * Holds the data of one note's return file: its file names, number, message, protocol, tomador
 * e-mail, returned XML and status. Both constructors start NomeArquivoPdfBoleto as an empty list,
 * so callers can add to it without a null check. The second constructor also sets Numero and
 * Mensagem.
 */
using System;
using System.Collections.Generic;

namespace ManagerNFSe.Repositorio.Engine
{
    public class EstruturaArquivoDto
    {
        public EstruturaArquivoDto()
        {
            this.NomeArquivoPdfBoleto = new List<String>();
        }

        public EstruturaArquivoDto(string numeroNota, string mensagem)
        {
           
            this.Numero = numeroNota;
            this.Mensagem = mensagem;            
            this.NomeArquivoPdfBoleto = new List<String>();
        }

        public String NomeArquivoTemp { get; set; }
        public String NomeArquivoXml { get; set; }
        public String NomeArquivoPdf { get; set; }
        public List<String> NomeArquivoPdfBoleto { get; set; }        
        public String Numero { get; set; }
        public String NumeroSite { get; set; }
        public String Mensagem { get; set; }
        public String NumeroProtocolo { get; set; }
        public String EmailTomador { get; set; }
        public String XmlRetorno { get; set; }
        public StatusNota Status { get; set; }
        public Boolean Selecionado { get; set; }        
        /// <summary>
        /// True when NumeroProtocolo is null or empty. UtilGeradorArquivo uses this to choose the
        /// _ERRO or _RET suffix and to leave out the NumeroProtocolo element.
        /// </summary>
        public bool Erro
        {
            get { return String.IsNullOrEmpty(NumeroProtocolo); }
        }
    }
}
