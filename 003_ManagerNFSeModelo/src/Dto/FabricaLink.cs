/*
 * Turns a city name into a format string for a municipal NFSe report page. The {0} slot takes the
 * verification code and {1} the note number, so callers must fill it with string.Format. Both
 * methods normalize the name the same way, parse it into the Cidades enum and pick a template by
 * switch. They differ only in the host: one serves the homologation environment and the other
 * production.
 */
using System;
using static ManagerNFSe.Modelo.Dto.WebService;

namespace ManagerNFSe.Modelo.Dto
{
    /// <summary>
    /// Classe responsável por fabricar o link da NFSe.
    /// </summary>
    public class FabricaLink
    {
        /// <summary>
        /// Método responsável por retornar o link da NFSe.
        /// </summary>
        /// <param name="nomeCidade">Nome da Cidade.</param>
        /// <returns>link</returns>
        public static string ObterLinkHomologacao(string nomeCidade)
        {
            var link = string.Empty;
            // Lowercases the name, maps only ã, õ, ô, á, ó, é and ú to plain letters, and drops
            // spaces. For example "São José dos Campos" becomes "saojosedoscampos" and "Jaú"
            // becomes "jau". Other accented letters such as í or ç are kept as they are. A null
            // name throws here.
            var nomeCidadeSemEspecialChar = nomeCidade.ToLower().Replace("ã", "a").Replace("õ", "o").Replace("ô", "o").Replace("á", "a").Replace("ó", "o").Replace("é", "e").Replace("ú", "u").Replace(" ", "");

            // The case-insensitive parse matches "saojosedoscampos" to SaoJoseDosCampos. A name
            // that matches no member throws ArgumentException instead of reaching the default
            // branch. A numeric string parses to the member with that value.
            var cidade = (Cidades)Enum.Parse(typeof(Cidades), nomeCidadeSemEspecialChar.ToLower(), true);
            switch (cidade)
            {
                case Cidades.RibeiraoPreto:
                    link = @"http://ribeiraopreto.ginfesh.com.br/birt/frameset?__report=nfe_ginfes.rptdesign&cdVerificacao={0}&numNota={1}";
                    break;
                case Cidades.Araraquara:
                    link = @"http://araraquara.ginfesh.com.br/birt/frameset?__report=nfe_ginfes.rptdesign&cdVerificacao={0}&numNota={1}";
                    break;
                case Cidades.Mococa:
                    link = @"http://mococa.ginfesh.com.br/birt/frameset?__report=nfe_ginfes.rptdesign&cdVerificacao={0}&numNota={1}";
                    break;
                case Cidades.Alfenas:
                    link = @"http://alfenas.ginfesh.com.br/birt/frameset?__report=nfe_ginfes.rptdesign&cdVerificacao={0}&numNota={1}";
                    break;
                // The host spelling differs from the enum name, so templates are written out per
                // city rather than built from the name.
                case Cidades.Jau:
                    link = @"http://jahu.ginfesh.com.br/birt/frameset?__report=nfe_ginfes.rptdesign&cdVerificacao={0}&numNota={1}";
                    break;
                case Cidades.Mineiros:
                    link = @"http://mineiros.ginfesh.com.br/birt/frameset?__report=nfe_ginfes.rptdesign&cdVerificacao={0}&numNota={1}";
                    break;
                case Cidades.SaoJoseDosCampos:
                    link = @"http://sjc.ginfesh.com.br/birt/frameset?__report=nfe_ginfes.rptdesign&cdVerificacao={0}&numNota={1}";
                    break;
                // Reached only by enum members that have no case above; they get the Ribeirão
                // Preto template.
                default:
                    link = @"http://ribeiraopreto.ginfesh.com.br/birt/frameset?__report=nfe_ginfes.rptdesign&cdVerificacao={0}&numNota={1}";
                    break;
            }

            // The returned template still holds its {0} and {1} placeholders.
            return link;
        }

        /// <summary>
        /// Método responsável por retornar o link da NFSe.
        /// </summary>
        /// <param name="nomeCidade">Nome da Cidade.</param>
        /// <returns>link</returns>
        public static string ObterLinkProducao(string nomeCidade)
        {
            var link = string.Empty;
            // Uses the same normalization as the homologation method, so both methods accept or
            // reject the same names.
            var nomeCidadeSemEspecialChar = nomeCidade.ToLower().Replace("ã", "a").Replace("õ", "o").Replace("ô", "o").Replace("á", "a").Replace("ó", "o").Replace("é", "e").Replace("ú", "u").Replace(" ", "");

            var cidade = (Cidades)Enum.Parse(typeof(Cidades), nomeCidadeSemEspecialChar.ToLower(), true);
            switch (cidade)
            {
                case Cidades.RibeiraoPreto:
                    link = @"http://ribeiraopreto.ginfes.com.br/birt/frameset?__report=nfe_ginfes.rptdesign&cdVerificacao={0}&numNota={1}";
                    break;
                case Cidades.Araraquara:
                    link = @"http://araraquara.ginfes.com.br/birt/frameset?__report=nfe_ginfes.rptdesign&cdVerificacao={0}&numNota={1}";
                    break;
                case Cidades.Mococa:
                    link = @"http://mococa.ginfes.com.br/birt/frameset?__report=nfe_ginfes.rptdesign&cdVerificacao={0}&numNota={1}";
                    break;
                case Cidades.Alfenas:
                    link = @"http://alfenas.ginfes.com.br/birt/frameset?__report=nfe_ginfes.rptdesign&cdVerificacao={0}&numNota={1}";
                    break;
                case Cidades.Jau:
                    link = @"http://jahu.ginfes.com.br/birt/frameset?__report=nfe_ginfes.rptdesign&cdVerificacao={0}&numNota={1}";
                    break;
                case Cidades.Mineiros:
                    link = @"http://mineiros.ginfes.com.br/birt/frameset?__report=nfe_ginfes.rptdesign&cdVerificacao={0}&numNota={1}";
                    break;
                case Cidades.SaoJoseDosCampos:
                    link = @"http://sjc.ginfes.com.br/birt/frameset?__report=nfe_ginfes.rptdesign&cdVerificacao={0}&numNota={1}";
                    break;
                // As in homologation, members without a case fall back to the Ribeirão Preto
                // production template.
                default:
                    link = @"http://ribeiraopreto.ginfes.com.br/birt/frameset?__report=nfe_ginfes.rptdesign&cdVerificacao={0}&numNota={1}";
                    break;
            }

            return link;
        }
    }
}
