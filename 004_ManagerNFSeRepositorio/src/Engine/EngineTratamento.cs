/*
 * Derives from Engine and forwards the given IProcessadorRps to the base constructor; it adds no
 * operations of its own.
 */
namespace ManagerNFSe.Repositorio.Engine
{
    using Modelo;
    using Modelo.Dto;
    using static Modelo.Dto.Sistema;
    using Modelo.Entidades;
    using Ixvinia2003;

    public class EngineTratamento : Engine
    {
        private IProcessadorRps ProcessadorRps { get; set; }

        public EngineTratamento(IProcessadorRps processadorRps)
            : base(processadorRps)
        {
        }
    }
}
