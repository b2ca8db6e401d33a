/*
 * Resolves IProcessadorRps implementations. It uses either the Unity container created by
 * CarregarContainer or a type named from configuration.
 */
using System;
using ManagerNFSe.Modelo.Dto;
using Unity;

namespace ManagerNFSe.Repositorio
{
	public class Registry
	{
		protected IUnityContainer Container;

		private const string NamespaceProcessador = "ManagerNFSe.Repositorio.ProcessadorRps";

		public Registry()
		{

		}

		protected void CarregarContainer()
		{
			Container = new UnityContainer();
		}

		/// <summary>
		/// Container is null until CarregarContainer runs.
		/// </summary>
		public virtual T ObterDependencia<T>()
		{
			return Container.Resolve<T>();
		}

		public virtual IProcessadorRps ObterDependencia(Type tipo)
		{
			return (IProcessadorRps)Container.Resolve(tipo);
		}

        public static IProcessadorRps ObterProcessador(ConfigAplicacaoDto configuracao)
        {
            // The type name is the namespace prefix plus ConfigSistema.Tipo, so "Rsnet" gives
            // ProcessadorRpsRsnet. The lookup ignores case and throws if no such type loads.
            var tipo = Type.GetType(string.Format("{0}{1}", NamespaceProcessador, configuracao.ConfigSistema.Tipo), true, true);

            var processador = (IProcessadorRps)tipo.GetConstructor(Type.EmptyTypes).Invoke(new object[]{});

            processador.SetarConfiguracao(configuracao);
            
            return processador;
        }
	}
}
