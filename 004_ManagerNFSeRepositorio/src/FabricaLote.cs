/*
 * Builds a LoteRPS for the configured company. It first runs the 'LOTENFSE' sequence query, then
 * reads the company's municipal registration and CNPJ with that sequence value attached as an
 * extra column. Both NovoLote overloads map the single row that ObtemDadosEmitente returns. They
 * differ only in whether the database provider comes from the configuration or from the caller.
 */
using System;
using System.Data;
using System.Text;
using ManagerNFSe.Modelo.Entidades;
using ManagerNFSe.Repositorio.Ixvinia2003.DataAccess;
using ManagerNFSe.Modelo.Dto;
using static ManagerNFSe.Modelo.Dto.BancoDados;

namespace ManagerNFSe.Repositorio
{
    public class FabricaLote
    {
        private readonly int _empresa;
        private readonly ConfigAplicacaoDto _config;

        /// <summary>
        /// The company number is copied from the configuration once, so later changes to
        /// ConfigSistema.Empresa are not seen by this instance.
        /// </summary>
        public FabricaLote(ConfigAplicacaoDto config)
        {
            _config = config;
            _empresa = _config.ConfigSistema.Empresa;
        }

        /// <summary>
        /// A DBNull in NumCNPJ or SequenciaLote makes the Convert call throw InvalidCastException.
        /// </summary>
        public LoteRPS NovoLote()
        {
            DataRow emitenteRow = ObtemDadosEmitente(_config.ConfigBancoDados.TipoBanco);

            return new LoteRPS
            {
                InscricaoMunicipal = Convert.ToString(emitenteRow["NumInscricao"])
                ,
                NumeroCNPJ = Convert.ToInt64(emitenteRow["NumCNPJ"])
                ,
                NumeroLote = Convert.ToInt32(emitenteRow["SequenciaLote"])
            };
        }

        public LoteRPS NovoLote(ProviderBanco tipoBanco)
        {
            DataRow emitenteRow = ObtemDadosEmitente(tipoBanco);

            return new LoteRPS
            {
                InscricaoMunicipal = Convert.ToString(emitenteRow["NumInscricao"])
                ,
                NumeroCNPJ = Convert.ToInt64(emitenteRow["NumCNPJ"])
                ,
                NumeroLote = Convert.ToInt32(emitenteRow["SequenciaLote"])
            };
        }

        /// <summary>
        /// The SQL Server branch executes the ProximaSequencia procedure and selects its return
        /// value, while every other provider selects SequenciaGerada from a function of the same
        /// name.
        /// </summary>
        private DataRow ObtemDadosEmitente(ProviderBanco tipoBanco)
        {
            var strSql = new StringBuilder();

            #region Buscar Sequencia Lote

            if (tipoBanco == ProviderBanco.SqlServer)
            {
                strSql.AppendLine("Declare @Seq Int");
                strSql.AppendLine("Exec @Seq = ProximaSequencia 'LOTENFSE', " + _empresa + ", 1");
                strSql.AppendLine("Select @Seq");
            }
            else
            {
                strSql.AppendLine("select SequenciaGerada as Sequencia");
                strSql.AppendLine("from ProximaSequencia('LOTENFSE', " + _empresa + ", 1)");
            }

            object sequencia = Executor.ExecuteScalar(strSql.ToString());
            #endregion

            strSql = new StringBuilder();
            strSql.AppendLine("Select Emit.NumInscricaoMunicipal as NumInscricao, Emit.NumCNPJ, ");
            // The sequence value is written into the select as a literal, so it comes back in the
            // same row as the emitter data under the name SequenciaLote.
            strSql.AppendLine(Convert.ToString(sequencia) + " as SequenciaLote");
            strSql.AppendLine("  From Entidades Emit");
            // The entity code is 'M' followed by the company number left-padded with zeros to six
            // digits, so company 42 gives 'M000042'.
            strSql.AppendLine(" Where Emit.Codigo = " + string.Format("'M{0}'", this._empresa.ToString().PadLeft(6, '0')));

            var dsDados = Executor.GetDataTable(strSql.ToString());
            // Only the first row is used, and Rows[0] throws when no entity matches the code.
            return dsDados.Rows[0];
        }

    }
}
