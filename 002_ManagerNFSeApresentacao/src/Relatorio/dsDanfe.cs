// Stand-in for the typed DataSet dsDanfe that the Visual Studio designer generated from dsDanfe.xsd
// (the data of the built-in crPrincipal report). Written by hand: one table per report section, all
// columns text except the provider's logo, and the typed rows and methods the UI uses.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;

namespace ManagerNFSe.Apresentacao.Relatorio
{
    /// <summary>
    /// Every table holds IdNotaFiscal, the note's sequential number, which joins the sections of
    /// one note. Tables are looked up by name, so the copies made by Copy() work unchanged.
    /// </summary>
    public class dsDanfe : DataSet
    {
        /// <summary>
        /// Adds the seven tables once, in this order; each table names itself in its constructor,
        /// and that name must match the lookup in the property below.
        /// </summary>
        public dsDanfe()
        {
            // Used as the root element name when the set is written to or read from XML.
            DataSetName = "dsDanfe";
            // No DataRelation, key or constraint is set up, so duplicate rows are accepted, and
            // rows of different tables match only through equal IdNotaFiscal text.
            Tables.Add(new NotaFiscalDataTable());
            Tables.Add(new IdentificacaoNFDataTable());
            Tables.Add(new PrestadorDataTable());
            Tables.Add(new TomadorDataTable());
            Tables.Add(new ServicoDataTable());
            Tables.Add(new ValoresDataTable());
            Tables.Add(new ItensDataTable());
        }

        /// <summary>
        /// Tables[name] returns null when no table has that name, so the property then yields null;
        /// a table of another type under that name throws InvalidCastException.
        /// </summary>
        public NotaFiscalDataTable NotaFiscal { get { return (NotaFiscalDataTable)Tables["NotaFiscal"]; } }
        public IdentificacaoNFDataTable IdentificacaoNF { get { return (IdentificacaoNFDataTable)Tables["IdentificacaoNF"]; } }
        public PrestadorDataTable Prestador { get { return (PrestadorDataTable)Tables["Prestador"]; } }
        public TomadorDataTable Tomador { get { return (TomadorDataTable)Tables["Tomador"]; } }
        public ServicoDataTable Servico { get { return (ServicoDataTable)Tables["Servico"]; } }
        public ValoresDataTable Valores { get { return (ValoresDataTable)Tables["Valores"]; } }
        public ItensDataTable Itens { get { return (ItensDataTable)Tables["Itens"]; } }

        #region Base das tabelas e linhas

        /// <summary>
        /// Table of typed rows, enumerable as those rows; the columns are text unless added otherwise.
        /// </summary>
        public abstract class TabelaDanfe<TLinha> : DataTable, IEnumerable<TLinha> where TLinha : DataRow
        {
            /// <summary>
            /// Wraps the builder in the concrete row class; DataRow has no public constructor, so
            /// each table needs this to create its typed rows.
            /// </summary>
            private readonly Func<DataRowBuilder, TLinha> criarLinha;

            /// <summary>
            /// Every entry of colunas becomes a string column in the order given; the base
            /// constructor runs first, so a derived constructor can append columns of other types,
            /// as Prestador does.
            /// </summary>
            protected TabelaDanfe(string nome, Func<DataRowBuilder, TLinha> criarLinha, params string[] colunas)
                : base(nome)
            {
                this.criarLinha = criarLinha;
                foreach (var coluna in colunas)
                {
                    Columns.Add(coluna, typeof(string));
                }
            }

            /// <summary>
            /// Makes the arrays the table allocates for rows use TLinha instead of DataRow.
            /// </summary>
            protected override Type GetRowType()
            {
                return typeof(TLinha);
            }

            /// <summary>
            /// Rows the table creates, through NewRow or while loading data, come from here;
            /// returning the typed row is what lets the NewXxxRow casts succeed.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return criarLinha(builder);
            }

            /// <summary>
            /// Lets foreach and LINQ work on typed rows, e.g. ds.Prestador.Where(r =&gt;
            /// r.IdNotaFiscal == "1").
            /// </summary>
            public IEnumerator<TLinha> GetEnumerator()
            {
                // Lazy cast over Rows in their current order; Rows still holds rows marked Deleted
                // until AcceptChanges, and reading a column of one throws
                // DeletedRowInaccessibleException.
                return Rows.Cast<TLinha>().GetEnumerator();
            }

            /// <summary>
            /// DataTable itself is not enumerable, so the non-generic member must be supplied; it
            /// forwards to the typed enumerator.
            /// </summary>
            IEnumerator IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }
        }

        /// <summary>
        /// Row whose properties read and write the column of the same name; an unset column reads as null.
        /// </summary>
        public abstract class LinhaDanfe : DataRow
        {
            protected LinhaDanfe(DataRowBuilder builder)
                : base(builder)
            {
            }

            /// <summary>
            /// CallerMemberName fills coluna with the calling property's name, so PrestadorRow.Cnpj
            /// reads column "Cnpj". A property renamed without its column makes the indexer throw
            /// ArgumentException; "as string" turns DBNull into null.
            /// </summary>
            protected string Ler([CallerMemberName] string coluna = null)
            {
                return this[coluna] as string;
            }

            /// <summary>
            /// Null is stored as DBNull.Value, which Ler reads back as null, so setting a property
            /// to null clears that column.
            /// </summary>
            protected void Gravar(object valor, [CallerMemberName] string coluna = null)
            {
                this[coluna] = valor ?? DBNull.Value;
            }
        }

        #endregion

        #region NotaFiscal

        /// <summary>
        /// Two text columns: the note key and Pagina.
        /// </summary>
        public class NotaFiscalDataTable : TabelaDanfe<NotaFiscalRow>
        {
            public NotaFiscalDataTable()
                : base("NotaFiscal", b => new NotaFiscalRow(b), "IdNotaFiscal", "Pagina")
            {
            }

            /// <summary>
            /// The new row has this table's columns but is detached; it enters Rows only through
            /// AddNotaFiscalRow.
            /// </summary>
            public NotaFiscalRow NewNotaFiscalRow() { return (NotaFiscalRow)NewRow(); }
            /// <summary>
            /// Rows.Add throws ArgumentException for a row already in a table or one created by
            /// another table.
            /// </summary>
            public void AddNotaFiscalRow(NotaFiscalRow row) { Rows.Add(row); }
        }

        public class NotaFiscalRow : LinhaDanfe
        {
            /// <summary>
            /// Internal, so only this assembly creates rows directly; elsewhere they come from
            /// NewNotaFiscalRow.
            /// </summary>
            internal NotaFiscalRow(DataRowBuilder builder) : base(builder) { }

            /// <summary>
            /// Property and column share one name, as Ler and Gravar require; keep both identical
            /// with the constructor's list.
            /// </summary>
            public string IdNotaFiscal { get { return Ler(); } set { Gravar(value); } }
            public string Pagina { get { return Ler(); } set { Gravar(value); } }
        }

        #endregion

        #region IdentificacaoNF

        public class IdentificacaoNFDataTable : TabelaDanfe<IdentificacaoNFRow>
        {
            /// <summary>
            /// Thirteen text columns; DataEmissao and Competencia are text too, so the report shows
            /// them as formatted by whoever fills the row.
            /// </summary>
            public IdentificacaoNFDataTable()
                : base("IdentificacaoNF", b => new IdentificacaoNFRow(b), "IdNotaFiscal", "Numero", "CodigoVerificacao",
                       "DataEmissao", "RegimeEspecialTributacao", "OptanteSimplesNacional", "IncentivadorCultural", "Serie",
                       "Tipo", "NumeroRps", "IdNaturezaOperacao", "NaturezaOperacao", "Competencia")
            {
            }

            /// <summary>
            /// Same pattern as NotaFiscal: create the row detached, fill it, then add it.
            /// </summary>
            public IdentificacaoNFRow NewIdentificacaoNFRow() { return (IdentificacaoNFRow)NewRow(); }
            public void AddIdentificacaoNFRow(IdentificacaoNFRow row) { Rows.Add(row); }
        }

        public class IdentificacaoNFRow : LinhaDanfe
        {
            internal IdentificacaoNFRow(DataRowBuilder builder) : base(builder) { }

            public string IdNotaFiscal { get { return Ler(); } set { Gravar(value); } }
            public string Numero { get { return Ler(); } set { Gravar(value); } }
            public string CodigoVerificacao { get { return Ler(); } set { Gravar(value); } }
            /// <summary>
            /// No parsing or checking happens here; any string is accepted.
            /// </summary>
            public string DataEmissao { get { return Ler(); } set { Gravar(value); } }
            public string RegimeEspecialTributacao { get { return Ler(); } set { Gravar(value); } }
            public string OptanteSimplesNacional { get { return Ler(); } set { Gravar(value); } }
            public string IncentivadorCultural { get { return Ler(); } set { Gravar(value); } }
            public string Serie { get { return Ler(); } set { Gravar(value); } }
            public string Tipo { get { return Ler(); } set { Gravar(value); } }
            public string NumeroRps { get { return Ler(); } set { Gravar(value); } }
            public string IdNaturezaOperacao { get { return Ler(); } set { Gravar(value); } }
            public string NaturezaOperacao { get { return Ler(); } set { Gravar(value); } }
            public string Competencia { get { return Ler(); } set { Gravar(value); } }
        }

        #endregion

        #region Prestador

        public class PrestadorDataTable : TabelaDanfe<PrestadorRow>
        {
            /// <summary>
            /// Twelve text columns from the list, then Imagem as the thirteenth and last.
            /// </summary>
            public PrestadorDataTable()
                : base("Prestador", b => new PrestadorRow(b), "IdNotaFiscal", "RazaoSocial", "Cnpj", "InscricaoMunicipal",
                       "Endereco", "Numero", "Bairro", "Cep", "CodMunicipio", "Uf", "Telefone", "Email")
            {
                // Logo as JPEG bytes; null when no logo is configured.
                Columns.Add("Imagem", typeof(byte[]));
            }

            public PrestadorRow NewPrestadorRow() { return (PrestadorRow)NewRow(); }
            public void AddPrestadorRow(PrestadorRow row) { Rows.Add(row); }
        }

        public class PrestadorRow : LinhaDanfe
        {
            internal PrestadorRow(DataRowBuilder builder) : base(builder) { }

            public string IdNotaFiscal { get { return Ler(); } set { Gravar(value); } }
            public string RazaoSocial { get { return Ler(); } set { Gravar(value); } }
            public string Cnpj { get { return Ler(); } set { Gravar(value); } }
            public string InscricaoMunicipal { get { return Ler(); } set { Gravar(value); } }
            public string Endereco { get { return Ler(); } set { Gravar(value); } }
            public string Numero { get { return Ler(); } set { Gravar(value); } }
            public string Bairro { get { return Ler(); } set { Gravar(value); } }
            public string Cep { get { return Ler(); } set { Gravar(value); } }
            public string CodMunicipio { get { return Ler(); } set { Gravar(value); } }
            public string Uf { get { return Ler(); } set { Gravar(value); } }
            public string Telefone { get { return Ler(); } set { Gravar(value); } }
            public string Email { get { return Ler(); } set { Gravar(value); } }
            /// <summary>
            /// Reads the column directly because Ler's "as string" would always give null for a
            /// byte array; DBNull reads as null here as well. The setter goes through Gravar, whose
            /// caller name is "Imagem".
            /// </summary>
            public byte[] Imagem { get { return this["Imagem"] as byte[]; } set { Gravar(value); } }
        }

        #endregion

        #region Tomador

        public class TomadorDataTable : TabelaDanfe<TomadorRow>
        {
            /// <summary>
            /// Thirteen text columns; unlike Prestador it names the document column CNPJ_CPF, adds
            /// Complemento and has no Imagem.
            /// </summary>
            public TomadorDataTable()
                : base("Tomador", b => new TomadorRow(b), "IdNotaFiscal", "RazaoSocial", "CNPJ_CPF", "InscricaoMunicipal",
                       "Endereco", "Numero", "Complemento", "Bairro", "Cep", "CodMunicipio", "Uf", "Telefone", "Email")
            {
            }

            public TomadorRow NewTomadorRow() { return (TomadorRow)NewRow(); }
            public void AddTomadorRow(TomadorRow row) { Rows.Add(row); }
        }

        public class TomadorRow : LinhaDanfe
        {
            internal TomadorRow(DataRowBuilder builder) : base(builder) { }

            public string IdNotaFiscal { get { return Ler(); } set { Gravar(value); } }
            public string RazaoSocial { get { return Ler(); } set { Gravar(value); } }
            /// <summary>
            /// Spelled CNPJ_CPF exactly like the column, which the name-based lookup needs.
            /// </summary>
            public string CNPJ_CPF { get { return Ler(); } set { Gravar(value); } }
            public string InscricaoMunicipal { get { return Ler(); } set { Gravar(value); } }
            public string Endereco { get { return Ler(); } set { Gravar(value); } }
            public string Numero { get { return Ler(); } set { Gravar(value); } }
            /// <summary>
            /// Complemento exists only in this table, not in Prestador.
            /// </summary>
            public string Complemento { get { return Ler(); } set { Gravar(value); } }
            public string Bairro { get { return Ler(); } set { Gravar(value); } }
            public string Cep { get { return Ler(); } set { Gravar(value); } }
            public string CodMunicipio { get { return Ler(); } set { Gravar(value); } }
            public string Uf { get { return Ler(); } set { Gravar(value); } }
            public string Telefone { get { return Ler(); } set { Gravar(value); } }
            public string Email { get { return Ler(); } set { Gravar(value); } }
        }

        #endregion

        #region Servico

        public class ServicoDataTable : TabelaDanfe<ServicoRow>
        {
            /// <summary>
            /// Six text columns; besides IdNotaFiscal the row holds IdServico, which Valores and
            /// Itens hold as well.
            /// </summary>
            public ServicoDataTable()
                : base("Servico", b => new ServicoRow(b), "IdNotaFiscal", "IdServico", "ItemListaServico",
                       "CodigoTributacaoMunicipio", "DescricaoTributacao", "CodigoMunicipio")
            {
            }

            public ServicoRow NewServicoRow() { return (ServicoRow)NewRow(); }
            /// <summary>
            /// Adding a row fills no column; unset columns stay DBNull and read as null.
            /// </summary>
            public void AddServicoRow(ServicoRow row) { Rows.Add(row); }
        }

        public class ServicoRow : LinhaDanfe
        {
            internal ServicoRow(DataRowBuilder builder) : base(builder) { }

            public string IdNotaFiscal { get { return Ler(); } set { Gravar(value); } }
            /// <summary>
            /// No relation ties this value to Valores or Itens; matching rows only share the same
            /// text.
            /// </summary>
            public string IdServico { get { return Ler(); } set { Gravar(value); } }
            public string ItemListaServico { get { return Ler(); } set { Gravar(value); } }
            public string CodigoTributacaoMunicipio { get { return Ler(); } set { Gravar(value); } }
            public string DescricaoTributacao { get { return Ler(); } set { Gravar(value); } }
            /// <summary>
            /// CodigoMunicipio here, but CodMunicipio in Prestador and Tomador: each property must
            /// match its own table's column.
            /// </summary>
            public string CodigoMunicipio { get { return Ler(); } set { Gravar(value); } }
        }

        #endregion

        #region Valores

        public class ValoresDataTable : TabelaDanfe<ValoresRow>
        {
            /// <summary>
            /// Seventeen columns, all text, amounts included: nothing here sums, rounds or checks
            /// them.
            /// </summary>
            public ValoresDataTable()
                : base("Valores", b => new ValoresRow(b), "IdNotaFiscal", "IdServico", "ValorServicos", "ValorDeducoes",
                       "ValorPis", "ValorCofins", "ValorInss", "ValorIr", "ValorCsll", "ValorIss", "ValorIssRetido",
                       "OutrasRetencoes", "BaseCalculo", "Aliquota", "ValorLiquidoNfse", "DescontoCondicionado",
                       "DescontoIncondicionado")
            {
            }

            public ValoresRow NewValoresRow() { return (ValoresRow)NewRow(); }
            public void AddValoresRow(ValoresRow row) { Rows.Add(row); }
        }

        public class ValoresRow : LinhaDanfe
        {
            internal ValoresRow(DataRowBuilder builder) : base(builder) { }

            public string IdNotaFiscal { get { return Ler(); } set { Gravar(value); } }
            public string IdServico { get { return Ler(); } set { Gravar(value); } }
            /// <summary>
            /// Stored and returned exactly as set, e.g. "1.500,00" comes back as "1.500,00", with
            /// no culture applied.
            /// </summary>
            public string ValorServicos { get { return Ler(); } set { Gravar(value); } }
            public string ValorDeducoes { get { return Ler(); } set { Gravar(value); } }
            public string ValorPis { get { return Ler(); } set { Gravar(value); } }
            public string ValorCofins { get { return Ler(); } set { Gravar(value); } }
            public string ValorInss { get { return Ler(); } set { Gravar(value); } }
            public string ValorIr { get { return Ler(); } set { Gravar(value); } }
            public string ValorCsll { get { return Ler(); } set { Gravar(value); } }
            public string ValorIss { get { return Ler(); } set { Gravar(value); } }
            public string ValorIssRetido { get { return Ler(); } set { Gravar(value); } }
            public string OutrasRetencoes { get { return Ler(); } set { Gravar(value); } }
            public string BaseCalculo { get { return Ler(); } set { Gravar(value); } }
            /// <summary>
            /// Aliquota is text as well, in whatever form the caller chose.
            /// </summary>
            public string Aliquota { get { return Ler(); } set { Gravar(value); } }
            public string ValorLiquidoNfse { get { return Ler(); } set { Gravar(value); } }
            public string DescontoCondicionado { get { return Ler(); } set { Gravar(value); } }
            public string DescontoIncondicionado { get { return Ler(); } set { Gravar(value); } }
        }

        #endregion

        #region Itens

        public class ItensDataTable : TabelaDanfe<ItensRow>
        {
            /// <summary>
            /// Four text columns keyed by IdNotaFiscal and IdServico; several rows may share both,
            /// since nothing enforces uniqueness.
            /// </summary>
            public ItensDataTable()
                : base("Itens", b => new ItensRow(b), "IdNotaFiscal", "IdServico", "Descriminacao", "DescriminacaoValor")
            {
            }

            public ItensRow NewItensRow() { return (ItensRow)NewRow(); }
            public void AddItensRow(ItensRow row) { Rows.Add(row); }
        }

        public class ItensRow : LinhaDanfe
        {
            internal ItensRow(DataRowBuilder builder) : base(builder) { }

            public string IdNotaFiscal { get { return Ler(); } set { Gravar(value); } }
            public string IdServico { get { return Ler(); } set { Gravar(value); } }
            /// <summary>
            /// The property keeps the column's exact spelling; changing only one of the two breaks
            /// the CallerMemberName lookup.
            /// </summary>
            public string Descriminacao { get { return Ler(); } set { Gravar(value); } }
            /// <summary>
            /// Same spelling rule as Descriminacao.
            /// </summary>
            public string DescriminacaoValor { get { return Ler(); } set { Gravar(value); } }
        }

        #endregion
    }
}
