/*
 * Static test data that several test classes share. Each read of Certificado builds a new
 * CertificadoDigital and searches for the demo certificate by name, so nothing is cached between
 * reads. Rps fills a numbered RPS template. Nfse is a fixed Ginfes v03 query reply that holds one
 * issued NFS-e.
 */
using System.Security.Cryptography.X509Certificates;
using ManagerNFSe.Modelo.Dto;

namespace ManagerNFSe.Tests
{
    /// <summary>
    /// Shared test data: the demo certificate that scripts/certificado.sh installs, and a v03 NFS-e.
    /// </summary>
    public static class Amostras
    {
        public const string NomeCertificado = "ManagerNFSe Demo";

        public static X509Certificate2 Certificado
        {
            // Each read searches again. A test that needs the certificate several times gets a
            // separate lookup for each read.
            get { return new CertificadoDigital().BuscarCertificado(NomeCertificado); }
        }

        /// <summary>
        /// An RPS as GeradorXMLNota writes it; each test takes its own number, as the stand-in keeps
        /// every RPS it issued.
        /// </summary>
        public static string Rps(int numero)
        {
            // Replace changes every {n}, so the number appears both in the InfRps Id and in
            // IdentificacaoRps/Numero. For 42, Id="R42" and <tipos:Numero>42</tipos:Numero>.
            return RpsModelo.Replace("{n}", numero.ToString());
        }

        /// <summary>
        /// The Prestador's Cnpj 27451938000184 and InscricaoMunicipal 123456 are the same values
        /// that Ambiente.Configuracao gives the Emitente. The amounts agree with each other:
        /// ValorIss 3.00 = BaseCalculo 150.00 × Aliquota 0.0200.
        /// </summary>
        private const string RpsModelo =
            "<tipos:Rps><tipos:InfRps Id=\"R{n}\"><tipos:IdentificacaoRps><tipos:Numero>{n}</tipos:Numero><tipos:Serie>1</tipos:Serie><tipos:Tipo>1</tipos:Tipo></tipos:IdentificacaoRps>" +
            "<tipos:DataEmissao>2026-12-10T10:00:00</tipos:DataEmissao><tipos:NaturezaOperacao>1</tipos:NaturezaOperacao><tipos:OptanteSimplesNacional>2</tipos:OptanteSimplesNacional><tipos:IncentivadorCultural>2</tipos:IncentivadorCultural><tipos:Status>1</tipos:Status>" +
            "<tipos:Servico><tipos:Valores><tipos:ValorServicos>150.00</tipos:ValorServicos><tipos:IssRetido>2</tipos:IssRetido><tipos:ValorIss>3.00</tipos:ValorIss><tipos:BaseCalculo>150.00</tipos:BaseCalculo><tipos:Aliquota>0.0200</tipos:Aliquota><tipos:ValorLiquidoNfse>150.00</tipos:ValorLiquidoNfse></tipos:Valores>" +
            "<tipos:ItemListaServico>1.07</tipos:ItemListaServico><tipos:CodigoTributacaoMunicipio>620910000</tipos:CodigoTributacaoMunicipio><tipos:Discriminacao>Suporte técnico</tipos:Discriminacao><tipos:CodigoMunicipio>3543402</tipos:CodigoMunicipio></tipos:Servico>" +
            "<tipos:Prestador><tipos:Cnpj>27451938000184</tipos:Cnpj><tipos:InscricaoMunicipal>123456</tipos:InscricaoMunicipal></tipos:Prestador>" +
            "<tipos:Tomador><tipos:IdentificacaoTomador><tipos:CpfCnpj><tipos:Cnpj>44555666000199</tipos:Cnpj></tipos:CpfCnpj></tipos:IdentificacaoTomador><tipos:RazaoSocial>Cliente Exemplo Ltda</tipos:RazaoSocial>" +
            "<tipos:Endereco><tipos:Endereco>Rua A</tipos:Endereco><tipos:Numero>100</tipos:Numero><tipos:Bairro>Centro</tipos:Bairro><tipos:CodigoMunicipio>3543402</tipos:CodigoMunicipio><tipos:Uf>SP</tipos:Uf><tipos:Cep>14010000</tipos:Cep></tipos:Endereco>" +
            "<tipos:Contato><tipos:Email>cliente@example.com</tipos:Email></tipos:Contato></tipos:Tomador></tipos:InfRps></tipos:Rps>";

        /// <summary>
        /// The NFS-e element uses its own prefix, ns4, which it declares inline with the same tipos
        /// namespace. Readers must match by namespace, not by prefix. The reply names RPS number
        /// 10, series 1, and issued NFS-e 345. ValorServicos is written as 150.5, without a
        /// trailing zero.
        /// </summary>
        public const string Nfse =
            "<ns3:ConsultarNfseRpsResposta xmlns:ns3=\"http://www.ginfes.com.br/servico_consultar_nfse_rps_resposta_v03.xsd\" xmlns:tipos=\"http://www.ginfes.com.br/tipos_v03.xsd\"><ns3:CompNfse><ns4:Nfse xmlns:ns4=\"http://www.ginfes.com.br/tipos_v03.xsd\"><ns4:InfNfse>" +
            "<ns4:Numero>345</ns4:Numero><ns4:CodigoVerificacao>ABC123</ns4:CodigoVerificacao><ns4:DataEmissao>2026-12-11T09:30:00</ns4:DataEmissao>" +
            "<ns4:IdentificacaoRps><ns4:Numero>10</ns4:Numero><ns4:Serie>1</ns4:Serie><ns4:Tipo>1</ns4:Tipo></ns4:IdentificacaoRps><ns4:DataEmissaoRps>2026-12-10</ns4:DataEmissaoRps>" +
            "<ns4:Servico><ns4:Valores><ns4:ValorServicos>150.5</ns4:ValorServicos></ns4:Valores></ns4:Servico>" +
            "<ns4:TomadorServico><ns4:IdentificacaoTomador><ns4:CpfCnpj><ns4:Cpf>12345678909</ns4:Cpf></ns4:CpfCnpj></ns4:IdentificacaoTomador><ns4:RazaoSocial>Maria da Silva</ns4:RazaoSocial><ns4:Contato><ns4:Email>maria@example.com</ns4:Email></ns4:Contato></ns4:TomadorServico>" +
            "</ns4:InfNfse></ns4:Nfse></ns3:CompNfse></ns3:ConsultarNfseRpsResposta>";
    }
}
