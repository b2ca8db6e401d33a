/*
 * Tests the model and signing code without the network: secrets encrypted for XML serialization
 * and read back, an XML-DSig signature that SignedXml verifies with the same certificate, signed
 * batches checked against the v03 schemas, and the fields read from a sample NFS-e. LoteAssinado
 * builds and signs a batch. Validar returns the schema message, which is empty when the XML
 * passes.
 */
using System.IO;
using System.Security.Cryptography.Xml;
using System.Xml;
using System.Xml.Serialization;
using ManagerNFSe.Modelo;
using ManagerNFSe.Modelo.Dto;
using ManagerNFSe.Modelo.Entidades;
using ManagerNFSe.Repositorio.SchemasV300;
using ManagerNFSe.Sefaz;
using Xunit;

namespace ManagerNFSe.Tests
{
    public class ModeloTests
    {
        [Fact]
        public void ConfiguracaoGuardaSegredosCifradosEDevolveOsValoresAoCodigo()
        {
            var master = new ConfigAplicacaoMasterDto { ConfiguracaoEmpresaAtual = "Demo" };
            var config = new ConfigAplicacaoDto();
            config.ConfigSistema.NomeEmpresa = "Demo";
            config.ConfigBancoDados.ConnectionString = "User=SYSDBA;Password=segredoBanco";
            config.ConfigImpressao.ConfigEmail.Senha = "segredoEmail";
            master.ConfiguracoesEmpresa.Add(config);

            // Encrypts the secrets in place before serializing, so the written XML holds only the
            // encrypted values.
            master.CriptografarDados();
            var serializer = new XmlSerializer(typeof(ConfigAplicacaoMasterDto));
            var escrita = new StringWriter();
            serializer.Serialize(escrita, master);

            Assert.DoesNotContain("segredoBanco", escrita.ToString());
            Assert.DoesNotContain("segredoEmail", escrita.ToString());

            // ObterConfiguracaoAtual picks the company named in ConfiguracaoEmpresaAtual. The
            // connection string comes back readable with no extra call, while the mail password
            // needs Descriptografar.
            var lida = ((ConfigAplicacaoMasterDto)serializer.Deserialize(new StringReader(escrita.ToString()))).ObterConfiguracaoAtual();
            lida.ConfigImpressao.ConfigEmail.Descriptografar();

            Assert.Equal("User=SYSDBA;Password=segredoBanco", lida.ConfigBancoDados.ConnectionString);
            Assert.Equal("segredoEmail", lida.ConfigImpressao.ConfigEmail.Senha);
        }

        [Fact]
        public void AssinaturaXmlAssinaMensagemQueSignedXmlVerifica()
        {
            var mensagem = "<ConsultarSituacaoLoteRpsEnvio xmlns=\"http://www.ginfes.com.br/servico_consultar_situacao_lote_rps_envio_v03.xsd\" xmlns:tipos=\"http://www.ginfes.com.br/tipos_v03.xsd\"><Prestador><tipos:Cnpj>27451938000184</tipos:Cnpj><tipos:InscricaoMunicipal>123456</tipos:InscricaoMunicipal></Prestador><Protocolo>42</Protocolo></ConsultarSituacaoLoteRpsEnvio>";
            var assinatura = new AssinaturaXML("ConsultarSituacaoLoteRpsEnvio", Amostras.Certificado);

            // AssinarRps returns 0 on success.
            Assert.Equal(0, assinatura.AssinarRps(mensagem, string.Empty));

            // PreserveWhitespace keeps the document exactly as signed, because any whitespace
            // change would break the digest.
            var documento = new XmlDocument { PreserveWhitespace = true };
            documento.LoadXml(assinatura.XMLStringAssinado);
            var verificador = new SignedXml(documento);
            verificador.LoadXml((XmlElement)documento.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl)[0]);
            // The second argument true checks only the signature, without validating the
            // certificate's chain.
            Assert.True(verificador.CheckSignature(Amostras.Certificado, true));

            // Without a certificate, AssinarRps returns 1.
            Assert.Equal(1, new AssinaturaXML("ConsultarSituacaoLoteRpsEnvio", null).AssinarRps(mensagem, string.Empty));
        }

        [Fact]
        public void LoteAssinadoPassaNosSchemasEUmIncompletoNao()
        {
            Assert.Equal(string.Empty, Validar(LoteAssinado(Amostras.Rps(10))));
            // Removing the service description makes the same batch fail the schemas.
            Assert.NotEqual(string.Empty, Validar(LoteAssinado(Amostras.Rps(10).Replace("<tipos:Discriminacao>Suporte técnico</tipos:Discriminacao>", string.Empty))));
        }

        [Fact]
        public void ObterDadosNotaLeNfseV03()
        {
            // The protocol passed in, 777, comes back unchanged in Protocolo.
            var nota = LayoutGinfes.ObterDadosNota(Amostras.Nfse, "777");

            Assert.Equal(10, nota.NumeroNota);
            Assert.Equal(345, nota.NumeroNotaServico);
            Assert.Equal("ABC123", nota.ChaveAcesso);
            Assert.Equal("1", nota.Serie);
            Assert.Equal(new System.DateTime(2026, 12, 10), nota.DataMovimento);
            Assert.Equal(150.5, nota.ValorTotal);
            Assert.Equal("12345678909", nota.CNPJTomador);
            Assert.Equal("Maria da Silva", nota.Tomador);
            Assert.Equal("maria@example.com", nota.EmailTomador);
            Assert.Equal("777", nota.Protocolo);
        }

        private static string LoteAssinado(string rps)
        {
            var lote = new LoteRPS { NumeroLote = 5, NumeroCNPJ = 27451938000184, InscricaoMunicipal = "123456" };
            lote.AddNota().SetXml(rps);
            var assinatura = new AssinaturaXML("LoteRps", Amostras.Certificado);
            // Signing is asserted to succeed, so a signing failure is not mistaken for a schema
            // failure.
            Assert.Equal(0, assinatura.AssinarRps(new LayoutGinfes().GeraXmlEnvioLote(lote), "LoteRps"));
            return assinatura.XMLStringAssinado;
        }

        private static string Validar(string xml)
        {
            var validador = new ValidadorSchema(Schemas.ObterSchemas()) { ArquivoXML = xml };
            // The return value is ignored, and the test judges by Mensagem alone.
            validador.Validar();
            return validador.Mensagem;
        }
    }
}
