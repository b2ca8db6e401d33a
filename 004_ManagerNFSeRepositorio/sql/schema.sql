/* Firebird 3 schema: the part of the Ixvinia2003 ERP database that 004_ManagerNFSeRepositorio
   reads and writes (ProcessadorRpsIxvinia2003, FabricaLote, GeradorXMLNota), nothing more.
   Run against an existing database created with DEFAULT CHARACTER SET WIN1252
   (scripts/firebird.sh does that). Identifiers are unquoted, so Firebird stores them in upper
   case; DataRow["Name"] lookups are case-insensitive, so the code's mixed-case names work.
   Money columns are NUMERIC(15,2) NOT NULL DEFAULT 0 because the code adds them up in SQL.
   Left out on purpose (the code probes for it and works without it):
     NotasFiscais.ValorImpFinalCons (not needed by any job). */

CREATE TABLE versao (
  versao    INTEGER NOT NULL,
  subversao INTEGER NOT NULL
);

CREATE TABLE Cidades (
  Codigo    INTEGER NOT NULL PRIMARY KEY,
  Nome      VARCHAR(60),
  CodIBGE   INTEGER,              /* 7 digits, formatted {0:D7} */
  DDD       VARCHAR(3),
  CodEstado CHAR(2)               /* UF */
);

/* Issuers ('M' + company padded to six digits, e.g. M000001) and customers ('C000001'). */
CREATE TABLE Entidades (
  Codigo                VARCHAR(7) NOT NULL PRIMARY KEY,
  RazaoSocial           VARCHAR(100),
  TipoPessoa            CHAR(1),        /* F or P = person (CPF), else company (CNPJ) */
  NumCNPJ               BIGINT,         /* digits; the code pads it to 11/14 */
  NumInscricaoMunicipal VARCHAR(20),
  Logradouro            VARCHAR(100),
  NumeroEndereco        VARCHAR(10),
  Complemento           VARCHAR(60),
  Bairro                VARCHAR(60),
  CodCidade             INTEGER REFERENCES Cidades (Codigo),
  Cep                   INTEGER,        /* 8 digits, formatted {0:D8} */
  Telefone1             VARCHAR(20),
  Email                 VARCHAR(200)    /* several addresses separated by ';' or ',' */
);

CREATE TABLE Contatos (
  CodEntidade        VARCHAR(7) NOT NULL REFERENCES Entidades (Codigo),
  Nome               VARCHAR(60),
  Email              VARCHAR(100),
  FlagRecebeEmailNFE SMALLINT DEFAULT 0 NOT NULL
);

CREATE TABLE Vendedores (
  Codigo INTEGER NOT NULL PRIMARY KEY,
  Nome   VARCHAR(60)
);

CREATE TABLE Veiculos (
  Codigo INTEGER NOT NULL PRIMARY KEY,
  Placa  VARCHAR(8)
);

CREATE TABLE Servicos (
  Codigo           VARCHAR(10) NOT NULL PRIMARY KEY,
  TipoServicoLista VARCHAR(5),     /* item of the LC 116 list, e.g. '1.07'; '7.02' = civil works */
  CodAtividade     VARCHAR(20)     /* municipal tax code (CodigoTributacaoMunicipio) */
);

/* Invoices. TipoControle 2 = service invoice. StatusNFe: 0 pending, 1 sent, 2 authorised,
   4 cancelled. SequenciaLoteNFe = RPS number given when sent. CampoChaveNFe = NFS-e number
   from the city, ChaveAcessoNFe = its verification code. */
CREATE TABLE NotasFiscais (
  Empresa               INTEGER NOT NULL,
  TipoControle          INTEGER NOT NULL,
  CodControle           INTEGER NOT NULL,
  NumDocumento          INTEGER NOT NULL,
  Serie                 VARCHAR(3) NOT NULL,
  DataMovimento         DATE NOT NULL,
  CodEntidade           VARCHAR(7) REFERENCES Entidades (Codigo),
  CodVendInterno        INTEGER,
  CodVendExterno        INTEGER,
  ValorServicos         NUMERIC(15,2) DEFAULT 0 NOT NULL,
  ValorProdutos         NUMERIC(15,2) DEFAULT 0 NOT NULL,
  ValorDespesas         NUMERIC(15,2) DEFAULT 0 NOT NULL,
  ValorSeguro           NUMERIC(15,2) DEFAULT 0 NOT NULL,
  ValorFrete            NUMERIC(15,2) DEFAULT 0 NOT NULL,
  ValorDesconto         NUMERIC(15,2) DEFAULT 0 NOT NULL,
  ValorDescontoServicos NUMERIC(15,2) DEFAULT 0 NOT NULL,
  ValorTotalRetencoes   NUMERIC(15,2) DEFAULT 0 NOT NULL,
  ValorTotalNota        NUMERIC(15,2) DEFAULT 0 NOT NULL,
  AliqISS               NUMERIC(5,2)  DEFAULT 0 NOT NULL,   /* percent, e.g. 5.00 */
  FlagCancelada         SMALLINT DEFAULT 0 NOT NULL,
  StatusNFe             SMALLINT DEFAULT 0 NOT NULL,
  SequenciaLoteNFe      INTEGER  DEFAULT 0 NOT NULL,
  ChaveAcessoNFe        VARCHAR(50),
  CampoChaveNFe         VARCHAR(20),
  NumSerieECF           VARCHAR(20),   /* written by AtualizarCupomFiscal */
  PRIMARY KEY (Empresa, TipoControle, CodControle)
);

CREATE TABLE NotasFiscaisRetencao (
  Empresa       INTEGER NOT NULL,
  TipoControle  INTEGER NOT NULL,
  CodControle   INTEGER NOT NULL,
  TipoRetencao  SMALLINT NOT NULL,  /* 0 IR, 1 PIS, 2 COFINS, 3 CSLL, 4 INSS, 5 ISS, 6 ICM, 7 Outras */
  ValorRetencao NUMERIC(15,2) DEFAULT 0 NOT NULL,
  PRIMARY KEY (Empresa, TipoControle, CodControle, TipoRetencao)
);

CREATE TABLE ObsNotasFiscais (
  Empresa      INTEGER NOT NULL,
  TipoControle INTEGER NOT NULL,
  CodControle  INTEGER NOT NULL,
  Observacao   VARCHAR(500)
);

CREATE TABLE Duplicatas (
  Empresa        INTEGER NOT NULL,
  TipoControle   INTEGER NOT NULL,
  CodControle    INTEGER NOT NULL,
  DataVencimento DATE NOT NULL,
  ValorDuplicata NUMERIC(15,2) DEFAULT 0 NOT NULL
);

CREATE TABLE MovDuplicata (
  EmpresaDuplicata INTEGER NOT NULL,
  TipoControle     INTEGER NOT NULL,
  CodControle      INTEGER NOT NULL,
  DataVencimento   DATE NOT NULL,
  ValorRecebido    NUMERIC(15,2) DEFAULT 0 NOT NULL
);

CREATE TABLE Pedidos (
  Empresa          INTEGER NOT NULL,
  TipoControle     INTEGER NOT NULL,
  CodControle      INTEGER NOT NULL,
  CodVeiculo       INTEGER,
  Quilometragem    NUMERIC(15,2),
  NumPedidoCliente VARCHAR(30),
  PRIMARY KEY (Empresa, TipoControle, CodControle)
);

/* Invoice lines; service lines have CodProduto 8888888. ISS base = ValorBaseIcm + ValorOutrasICM. */
CREATE TABLE MovEstoque (
  Empresa        INTEGER NOT NULL,
  NumLancamento  INTEGER NOT NULL,
  TipoControle   INTEGER NOT NULL,
  CodControle    INTEGER NOT NULL,
  CodProduto     INTEGER NOT NULL,
  CodServico     VARCHAR(10),
  CodEntidade    VARCHAR(7),
  CodPedido      INTEGER,
  Descricao      VARCHAR(200),
  QuantAtendida  NUMERIC(15,3) DEFAULT 0 NOT NULL,
  ValorTotal     NUMERIC(15,2) DEFAULT 0 NOT NULL,
  ValorBaseIcm   NUMERIC(15,2) DEFAULT 0 NOT NULL,
  ValorOutrasICM NUMERIC(15,2) DEFAULT 0 NOT NULL,
  PRIMARY KEY (Empresa, NumLancamento)
);

/* Approximate tax rates per line; read only when the probed column AliqAproxTribFederal
   exists, as it does here. */
CREATE TABLE MovEstoqueImposto (
  Empresa            INTEGER NOT NULL,
  NumLancamento      INTEGER NOT NULL,
  AliqAproxTribFederal NUMERIC(9,4),
  AliqAproxFederal   NUMERIC(9,4),
  AliqAproxEstadual  NUMERIC(9,4),
  AliqAproxMunicipal NUMERIC(9,4),
  PRIMARY KEY (Empresa, NumLancamento)
);

/* The returned NFS-e XML of an authorised invoice. */
CREATE TABLE NotaFiscalEletronica (
  Empresa          INTEGER NOT NULL,
  TipoControle     INTEGER NOT NULL,
  CodControle      INTEGER NOT NULL,
  TipoProtocoloNFe SMALLINT,
  ProtocoloNFe     VARCHAR(50),
  ArquivoXMLNFe    BLOB SUB_TYPE TEXT,
  StatusTransacao  SMALLINT,
  PRIMARY KEY (Empresa, TipoControle, CodControle)
);

/* Counters: 'LOTENFSE' (batch number), 'NUMERORPS_<serie>' (RPS number). */
CREATE TABLE Sequencias (
  Tabela          VARCHAR(30) NOT NULL,
  Empresa         INTEGER NOT NULL,
  Sequencia       INTEGER DEFAULT 0 NOT NULL,
  StatusTransacao SMALLINT,
  PRIMARY KEY (Tabela, Empresa)
);

/* Per-series parameters. RPS numbering by sequence (SequenciaRps mode) requires
   FlagNaoGerenciarNumDocumento = 1 and UltimaNota = UltimaDuplicata = 0. */
CREATE TABLE ParamControleSerie (
  Empresa                      INTEGER NOT NULL,
  Serie                        VARCHAR(3) NOT NULL,
  FlagNaoGerenciarNumDocumento SMALLINT DEFAULT 0 NOT NULL,
  PRIMARY KEY (Empresa, Serie)
);

CREATE TABLE ParamControleSequencia (
  Empresa         INTEGER NOT NULL,
  Serie           VARCHAR(3) NOT NULL,
  UltimaNota      INTEGER DEFAULT 0 NOT NULL,
  UltimaDuplicata INTEGER DEFAULT 0 NOT NULL,
  PRIMARY KEY (Empresa, Serie)
);

SET TERM ^ ;

/* Selectable: select SequenciaGerada from ProximaSequencia('LOTENFSE', 1, 1).
   Creates the counter at 0 when missing; with Incrementa = 1 adds one and returns the new
   value, with 0 returns the current value unchanged. */
CREATE PROCEDURE ProximaSequencia (
  Tabela     VARCHAR(30),
  Empresa    INTEGER,
  Incrementa SMALLINT)
RETURNS (SequenciaGerada INTEGER)
AS
BEGIN
  IF (NOT EXISTS (SELECT 1 FROM Sequencias S WHERE S.Tabela = :Tabela AND S.Empresa = :Empresa)) THEN
    INSERT INTO Sequencias (Tabela, Empresa, Sequencia, StatusTransacao)
    VALUES (:Tabela, :Empresa, 0, 1);

  IF (Incrementa = 1) THEN
    UPDATE Sequencias S SET S.Sequencia = S.Sequencia + 1
     WHERE S.Tabela = :Tabela AND S.Empresa = :Empresa
    RETURNING S.Sequencia INTO :SequenciaGerada;
  ELSE
    SELECT S.Sequencia FROM Sequencias S
     WHERE S.Tabela = :Tabela AND S.Empresa = :Empresa
      INTO :SequenciaGerada;

  SUSPEND;
END^

/* Executable: writes the official number (and the ECF/series tag) back to the invoice. */
CREATE PROCEDURE AtualizarCupomFiscal (
  Empresa        INTEGER,
  TipoControle   INTEGER,
  CodControle    INTEGER,
  NumeroCupom    INTEGER,
  NumeroSerieECF VARCHAR(20))
AS
BEGIN
  UPDATE NotasFiscais NF
     SET NF.NumDocumento = :NumeroCupom,
         NF.NumSerieECF = :NumeroSerieECF
   WHERE NF.Empresa = :Empresa
     AND NF.TipoControle = :TipoControle
     AND NF.CodControle = :CodControle;
END^

SET TERM ; ^

COMMIT;
