/* Demo data for schema.sql, matching a configuration with Sistema.Empresa = 1 and
   SerieNota = '1' (issuer in Ribeirao Preto/SP). Run with isql -ch UTF8 (this file is UTF-8).
   Invoices (TipoControle 2, dated CURRENT_DATE):
     NumDocumento 100  CodControle 1000  authorised (StatusNFe 2, RPS 1, NFS-e 1)
     NumDocumento 101..104  CodControle 1001..1004  pending (StatusNFe 0)              */

INSERT INTO versao (versao, subversao) VALUES (2, 1);
INSERT INTO versao (versao, subversao) VALUES (2, 2);

INSERT INTO Cidades (Codigo, Nome, CodIBGE, DDD, CodEstado) VALUES (1, 'Ribeirão Preto', 3543402, '16', 'SP');
INSERT INTO Cidades (Codigo, Nome, CodIBGE, DDD, CodEstado) VALUES (2, 'São Paulo', 3550308, '11', 'SP');

/* Issuer: company 1 */
INSERT INTO Entidades (Codigo, RazaoSocial, TipoPessoa, NumCNPJ, NumInscricaoMunicipal,
  Logradouro, NumeroEndereco, Complemento, Bairro, CodCidade, Cep, Telefone1, Email)
VALUES ('M000001', 'Ixvinia Demo Serviços Ltda', 'J', 27451938000184, '123456',
  'Rua General Osório', '500', 'Sala 12', 'Centro', 1, 14010000, '3610-1234', 'nfse@ixvinia-demo.example');

/* Customers */
INSERT INTO Entidades (Codigo, RazaoSocial, TipoPessoa, NumCNPJ, NumInscricaoMunicipal,
  Logradouro, NumeroEndereco, Complemento, Bairro, CodCidade, Cep, Telefone1, Email)
VALUES ('C000001', 'Alfa Engenharia e Comércio Ltda', 'J', 7123456000198, '987654',
  'Avenida Presidente Vargas', '1000', NULL, 'Jardim América', 1, 14020260, '3622-5500', 'financeiro@alfa-engenharia.example');
INSERT INTO Entidades (Codigo, RazaoSocial, TipoPessoa, NumCNPJ, NumInscricaoMunicipal,
  Logradouro, NumeroEndereco, Complemento, Bairro, CodCidade, Cep, Telefone1, Email)
VALUES ('C000002', 'Maria da Silva Santos', 'F', 52998224725, NULL,
  'Rua Tibiriçá', '45', 'Apto 31', 'Centro', 1, 14010090, '99123-4567', 'maria.silva@example.com');
INSERT INTO Entidades (Codigo, RazaoSocial, TipoPessoa, NumCNPJ, NumInscricaoMunicipal,
  Logradouro, NumeroEndereco, Complemento, Bairro, CodCidade, Cep, Telefone1, Email)
VALUES ('C000003', 'Beta Transportes Ltda', 'J', 48201973000115, '3456789',
  'Avenida Paulista', '1578', '5º andar', 'Bela Vista', 2, 1310200, '3284-9000', 'contato@beta-transportes.example;fiscal@beta-transportes.example');

INSERT INTO Contatos (CodEntidade, Nome, Email, FlagRecebeEmailNFE) VALUES ('C000001', 'João Pereira', 'joao.pereira@alfa-engenharia.example', 1);
INSERT INTO Contatos (CodEntidade, Nome, Email, FlagRecebeEmailNFE) VALUES ('C000001', 'Compras', 'compras@alfa-engenharia.example', 0);
INSERT INTO Contatos (CodEntidade, Nome, Email, FlagRecebeEmailNFE) VALUES ('C000003', 'Paula Mendes', 'paula.mendes@beta-transportes.example', 1);

INSERT INTO Vendedores (Codigo, Nome) VALUES (1, 'Carlos Souza');
INSERT INTO Vendedores (Codigo, Nome) VALUES (2, 'Ana Lima');

INSERT INTO Veiculos (Codigo, Placa) VALUES (1, 'FBI3C45');

INSERT INTO Servicos (Codigo, TipoServicoLista, CodAtividade) VALUES ('1', '1.07', '010701');
INSERT INTO Servicos (Codigo, TipoServicoLista, CodAtividade) VALUES ('2', '14.01', '140101');
INSERT INTO Servicos (Codigo, TipoServicoLista, CodAtividade) VALUES ('3', '17.01', '170101');

/* Invoices */
INSERT INTO NotasFiscais (Empresa, TipoControle, CodControle, NumDocumento, Serie, DataMovimento, CodEntidade,
  CodVendInterno, CodVendExterno, ValorServicos, ValorTotalRetencoes, ValorTotalNota, AliqISS,
  StatusNFe, SequenciaLoteNFe, ChaveAcessoNFe, CampoChaveNFe)
VALUES (1, 2, 1000, 100, '1', CURRENT_DATE, 'C000001', 1, NULL, 1500.00, 0, 1500.00, 5.00,
  2, 1, 'A1B2C3D4E', '1');

INSERT INTO NotasFiscais (Empresa, TipoControle, CodControle, NumDocumento, Serie, DataMovimento, CodEntidade,
  CodVendInterno, CodVendExterno, ValorServicos, ValorTotalRetencoes, ValorTotalNota, AliqISS)
VALUES (1, 2, 1001, 101, '1', CURRENT_DATE, 'C000001', 1, 2, 1000.00, 61.50, 1000.00, 5.00);
INSERT INTO NotasFiscais (Empresa, TipoControle, CodControle, NumDocumento, Serie, DataMovimento, CodEntidade,
  CodVendInterno, CodVendExterno, ValorServicos, ValorTotalRetencoes, ValorTotalNota, AliqISS)
VALUES (1, 2, 1002, 102, '1', CURRENT_DATE, 'C000002', 2, NULL, 250.00, 0, 250.00, 2.00);
INSERT INTO NotasFiscais (Empresa, TipoControle, CodControle, NumDocumento, Serie, DataMovimento, CodEntidade,
  CodVendInterno, CodVendExterno, ValorServicos, ValorTotalRetencoes, ValorTotalNota, AliqISS)
VALUES (1, 2, 1003, 103, '1', CURRENT_DATE, 'C000003', 1, NULL, 480.00, 0, 480.00, 5.00);
INSERT INTO NotasFiscais (Empresa, TipoControle, CodControle, NumDocumento, Serie, DataMovimento, CodEntidade,
  CodVendInterno, CodVendExterno, ValorServicos, ValorTotalRetencoes, ValorTotalNota, AliqISS)
VALUES (1, 2, 1004, 104, '1', CURRENT_DATE, 'C000002', 2, NULL, 120.00, 0, 120.00, 2.00);

/* Service lines (CodProduto 8888888) */
INSERT INTO MovEstoque (Empresa, NumLancamento, TipoControle, CodControle, CodProduto, CodServico, CodEntidade, CodPedido,
  Descricao, QuantAtendida, ValorTotal, ValorBaseIcm) VALUES (1, 1, 2, 1000, 8888888, '1', 'C000001', 1000, 'Suporte técnico em informática - mensal', 1, 1500.00, 1500.00);
INSERT INTO MovEstoque (Empresa, NumLancamento, TipoControle, CodControle, CodProduto, CodServico, CodEntidade, CodPedido,
  Descricao, QuantAtendida, ValorTotal, ValorBaseIcm) VALUES (1, 2, 2, 1001, 8888888, '1', 'C000001', 1001, 'Suporte técnico em informática - mensal', 1, 1000.00, 1000.00);
INSERT INTO MovEstoque (Empresa, NumLancamento, TipoControle, CodControle, CodProduto, CodServico, CodEntidade, CodPedido,
  Descricao, QuantAtendida, ValorTotal, ValorBaseIcm) VALUES (1, 3, 2, 1002, 8888888, '3', 'C000002', 1002, 'Consultoria em planejamento financeiro', 2, 250.00, 250.00);
INSERT INTO MovEstoque (Empresa, NumLancamento, TipoControle, CodControle, CodProduto, CodServico, CodEntidade, CodPedido,
  Descricao, QuantAtendida, ValorTotal, ValorBaseIcm) VALUES (1, 4, 2, 1003, 8888888, '2', 'C000003', 1003, 'Revisão preventiva do veículo', 1, 300.00, 300.00);
INSERT INTO MovEstoque (Empresa, NumLancamento, TipoControle, CodControle, CodProduto, CodServico, CodEntidade, CodPedido,
  Descricao, QuantAtendida, ValorTotal, ValorBaseIcm) VALUES (1, 5, 2, 1003, 8888888, '2', 'C000003', 1003, 'Troca de óleo e filtros', 1, 180.00, 180.00);
INSERT INTO MovEstoque (Empresa, NumLancamento, TipoControle, CodControle, CodProduto, CodServico, CodEntidade, CodPedido,
  Descricao, QuantAtendida, ValorTotal, ValorBaseIcm) VALUES (1, 6, 2, 1004, 8888888, '3', 'C000002', 1004, 'Consultoria em planejamento financeiro - retorno', 1, 120.00, 120.00);

/* Withholdings of invoice 101: IR 1.5%, PIS 0.65%, COFINS 3%, CSLL 1% */
INSERT INTO NotasFiscaisRetencao (Empresa, TipoControle, CodControle, TipoRetencao, ValorRetencao) VALUES (1, 2, 1001, 0, 15.00);
INSERT INTO NotasFiscaisRetencao (Empresa, TipoControle, CodControle, TipoRetencao, ValorRetencao) VALUES (1, 2, 1001, 1, 6.50);
INSERT INTO NotasFiscaisRetencao (Empresa, TipoControle, CodControle, TipoRetencao, ValorRetencao) VALUES (1, 2, 1001, 2, 30.00);
INSERT INTO NotasFiscaisRetencao (Empresa, TipoControle, CodControle, TipoRetencao, ValorRetencao) VALUES (1, 2, 1001, 3, 10.00);

INSERT INTO ObsNotasFiscais (Empresa, TipoControle, CodControle, Observacao) VALUES (1, 2, 1001, 'Contrato 2024/015 - competência do mês corrente.');
INSERT INTO ObsNotasFiscais (Empresa, TipoControle, CodControle, Observacao) VALUES (1, 2, 1004, 'Retorno da consultoria da nota 102.');

/* Instalments: 101 has two in Duplicatas; 104 was paid and has its receipt in MovDuplicata */
INSERT INTO Duplicatas (Empresa, TipoControle, CodControle, DataVencimento, ValorDuplicata) VALUES (1, 2, 1001, CURRENT_DATE + 30, 469.25);
INSERT INTO Duplicatas (Empresa, TipoControle, CodControle, DataVencimento, ValorDuplicata) VALUES (1, 2, 1001, CURRENT_DATE + 60, 469.25);
INSERT INTO Duplicatas (Empresa, TipoControle, CodControle, DataVencimento, ValorDuplicata) VALUES (1, 2, 1002, CURRENT_DATE + 15, 250.00);
INSERT INTO MovDuplicata (EmpresaDuplicata, TipoControle, CodControle, DataVencimento, ValorRecebido) VALUES (1, 2, 1004, CURRENT_DATE, 120.00);

/* Order with vehicle and customer order number for invoice 103 */
INSERT INTO Pedidos (Empresa, TipoControle, CodControle, CodVeiculo, Quilometragem, NumPedidoCliente) VALUES (1, 2, 1003, 1, 45230.50, 'PC-7781');

/* Series '1': RPS numbering by sequence allowed */
INSERT INTO ParamControleSerie (Empresa, Serie, FlagNaoGerenciarNumDocumento) VALUES (1, '1', 1);
INSERT INTO ParamControleSequencia (Empresa, Serie, UltimaNota, UltimaDuplicata) VALUES (1, '1', 0, 0);

/* One batch and one RPS already used (by invoice 100) */
INSERT INTO Sequencias (Tabela, Empresa, Sequencia, StatusTransacao) VALUES ('LOTENFSE', 1, 1, 1);
INSERT INTO Sequencias (Tabela, Empresa, Sequencia, StatusTransacao) VALUES ('NUMERORPS_1', 1, 1, 1);

COMMIT;
