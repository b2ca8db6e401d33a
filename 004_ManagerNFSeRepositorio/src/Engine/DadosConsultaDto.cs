/*
 * Carries the note number, protocol number and provider CNPJ between batch query steps.
 */
namespace ManagerNFSe.Repositorio.Engine
{
    public class DadosConsultaDto
    {
        public string NumeroNota { get; set; }
        public string NumeroProtocolo { get; set; }
        public string CnpjPrestador { get; set; }
    }
}
