/*
 * Declares a delegate type for callbacks that take no arguments and return nothing.
 */
namespace ManagerNFSe.Repositorio.Engine
{
    public delegate void Completed();
}
