/*
 * Keeps the configurations of several companies in one XML-serializable list, keyed by
 * ConfigSistema.NomeEmpresa, and records the current company by name in ConfiguracaoEmpresaAtual.
 * Callers add, remove and look up entries by that name, switch the current company and validate
 * every entry. Before the object is written, callers encrypt the stored credentials.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace ManagerNFSe.Modelo.Dto
{
    [XmlRoot()]
    public class ConfigAplicacaoMasterDto
    {
        public ConfigAplicacaoMasterDto()
        {
            ConfiguracoesEmpresa = new List<ConfigAplicacaoDto>();
        }

        [XmlElement()]
        public string ConfiguracaoEmpresaAtual { get; set; }

        [XmlElement()]
        public List<ConfigAplicacaoDto> ConfiguracoesEmpresa { get; set; }

        public ConfigAplicacaoDto ObterConfiguracao(string nomeEmpresa)
        {
            // First throws InvalidOperationException when no entry has this name, unlike
            // ObterConfiguracaoAtual.
            return ConfiguracoesEmpresa.Where(x => x.ConfigSistema.NomeEmpresa == nomeEmpresa).First();
        }

        public ConfigAplicacaoDto ObterConfiguracaoAtual()
        {
            // When no entry matches, a fresh default configuration is returned without being added
            // to the list.
            var configuracao = ConfiguracoesEmpresa.Where(x => x.ConfigSistema.NomeEmpresa == ConfiguracaoEmpresaAtual).FirstOrDefault() ?? new ConfigAplicacaoDto();

            return configuracao;
        }

        public void CriptografarDados()
        {
            foreach (var configuracao in ConfiguracoesEmpresa)
            {
                // The e-mail settings are encrypted on every call; no flag is checked for them
                // here.
                configuracao.ConfigImpressao.ConfigEmail.Criptografar();

                // The database flag stops a password from being encrypted twice across repeated
                // saves. RsNet entries are skipped and stay unflagged.
                if (!configuracao.ConfigBancoDados.Criptografado && configuracao.ConfigSistema.Tipo != Sistema.TipoSistema.RsNet)
                {
                    configuracao.ConfigBancoDados.Criptografar();
                    configuracao.ConfigBancoDados.Criptografado = true;
                }
            }
        }

        public void SetarConfiguracaoAtual(string nomeEmpresa)
        {
            // Matches through EmpresaAtual; an unknown name leaves the current company unchanged.
            var configuracao = ConfiguracoesEmpresa.Find(x => x.EmpresaAtual == nomeEmpresa);

            if (configuracao != null)
            {
                ConfiguracaoEmpresaAtual = nomeEmpresa;
            }
        }
        public void AdicionarConfiguracao(ConfigAplicacaoDto configAplicacaoDto)
        {
            if (configAplicacaoDto == null) return;

            // Invalid configurations are dropped without an error, and the reasons remain in the
            // argument's own MensagemValidacao.
            if (!configAplicacaoDto.Validar()) return;

            var teste = ConfiguracoesEmpresa.Where(x => x.ConfigSistema.NomeEmpresa == configAplicacaoDto.ConfigSistema.NomeEmpresa);

            if (teste.Count() > 0)
            {
                var aux = ConfiguracoesEmpresa.Where(x => x.ConfigSistema.NomeEmpresa == configAplicacaoDto.ConfigSistema.NomeEmpresa).First();

                aux = configAplicacaoDto;

                ConfiguracoesEmpresa.Remove(aux);
            }

            ConfiguracoesEmpresa.Add(configAplicacaoDto);
        }

        public void RemoverConfiguracao(string nomeEmpresa)
        {
            var configuracao = ConfiguracoesEmpresa.Where(x => x.ConfigSistema.NomeEmpresa == nomeEmpresa).FirstOrDefault();

            if (configuracao != null)
            {
                ConfiguracoesEmpresa.Remove(configuracao);
            }
        }

        public bool Validar()
        {
            bool validacao = true;

            // The loop has no early exit, so every entry's MensagemValidacao is refreshed even
            // after a failure.
            foreach (var configuracao in ConfiguracoesEmpresa)
            {
                if (!configuracao.Validar())
                {
                    validacao = false;
                }
            }

            return validacao;
        }

        public ConfigAplicacaoDto NovaConfiguracao()
        {
            return new ConfigAplicacaoDto();
        }
    }
}
