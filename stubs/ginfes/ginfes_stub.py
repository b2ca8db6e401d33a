#!/usr/bin/env python3
# Stand-in for the Ginfes NFS-e SOAP web service (ServiceGinfesImpl, Ginfes/ABRASF v03 messages),
# used for local runs and tests of ManagerNFSe. Python 3 standard library only, 127.0.0.1 only.
#
# It keeps real state: a received batch (EnviarLoteRpsEnvio) gets a protocol and is processed:
# every RPS becomes an NFS-e (numbered per provider CNPJ, with a verification code), or the whole
# batch ends "processed with error" with its messages. NFS-e can be queried by protocol, by RPS and
# by number / period, and cancelled. With --dir the state is kept in STATEDIR/estado.json.
#
#   python3 stubs/ginfes/ginfes_stub.py [--port 8085] [--dir STATEDIR] [--atraso SEG] [-v]
#
# SOAP: POST any path; operation = local name of the first child of soap:Body (else SOAPAction);
# arguments taken by local name (cabecalho, xml / Mensagem), their text is the message XML.
# Reply: <{Op}Response xmlns="http://webservice.ws.nfs.positivo.com.br/"><{Op}Result>escaped XML
# (the generated client in 001_ManagerNFSeSefaz/src/Ginfes/WebService/Reference.cs has no
# XmlElement on the return value, so the result element is "{Op}Result" in the binding namespace).
# Error lists are <ListaMensagemRetorno> in the reply's namespace holding tipos_v03 MensagemRetorno
# {Codigo, Mensagem, Correcao}, as the real service answers.
import argparse
import json
import os
import secrets
import string
import sys
import threading
import time
import traceback
import xml.etree.ElementTree as ET
from datetime import date, datetime
from decimal import Decimal, InvalidOperation
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from xml.sax.saxutils import escape

NS_WS = "http://webservice.ws.nfs.positivo.com.br/"
NS_SOAP = "http://schemas.xmlsoap.org/soap/envelope/"
NS_DSIG = "http://www.w3.org/2000/09/xmldsig#"
NS_TIPOS = "http://www.ginfes.com.br/tipos_v03.xsd"
NS_TIPOS_V2 = "http://www.ginfes.com.br/tipos"          # unversioned CancelarNfse (one argument)
G = "http://www.ginfes.com.br/"
NS_RESP = {
    "RecepcionarLoteRpsV3": G + "servico_enviar_lote_rps_resposta_v03.xsd",
    "ConsultarSituacaoLoteRpsV3": G + "servico_consultar_situacao_lote_rps_resposta_v03.xsd",
    "ConsultarLoteRpsV3": G + "servico_consultar_lote_rps_resposta_v03.xsd",
    "ConsultarNfsePorRpsV3": G + "servico_consultar_nfse_rps_resposta_v03.xsd",
    "ConsultarNfseV3": G + "servico_consultar_nfse_resposta_v03.xsd",
    "CancelarNfse": G + "servico_cancelar_nfse_resposta",
}

# Codes used by this stand-in (ABRASF style): code -> (message, correction).
ERROS = {
    "E4": ("Esse RPS não foi enviado para a nossa base de dados.", "Envie o lote com o RPS e consulte após o processamento."),
    "E10": ("RPS já informado.", "Cada RPS (número, série e tipo) de um prestador gera uma única NFS-e."),
    "E11": ("Número da NFS-e inexistente para o prestador.", "Confira o número da NFS-e e o CNPJ do prestador."),
    "E20": ("Campo obrigatório não informado.", "Preencha todos os campos obrigatórios do RPS."),
    "E21": ("Conteúdo inválido.", "Corrija o conteúdo do campo indicado."),
    "E38": ("CNPJ do prestador do RPS difere do CNPJ do lote.", "Todos os RPS do lote devem ser do prestador do lote."),
    "E69": ("Quantidade de RPS difere da informada no lote.", "Informe em QuantidadeRps o número de RPS de ListaRps."),
    "E79": ("Essa NFS-e já está cancelada.", "Uma NFS-e só pode ser cancelada uma vez."),
    "E86": ("Número do protocolo não encontrado para o prestador.", "Confira o protocolo e o CNPJ do prestador."),
    "E92": ("Lote ainda não processado.", "Consulte a situação do lote e tente de novo mais tarde."),
    "E157": ("Mensagem sem assinatura digital válida.", "Assine a mensagem (XML-DSig) com o certificado do prestador."),
    "E160": ("Arquivo em desacordo com o XML Schema.", "Envie um XML bem formado, conforme o layout v03."),
}
UF_IBGE = {"11": "RO", "12": "AC", "13": "AM", "14": "RR", "15": "PA", "16": "AP", "17": "TO", "21": "MA",
           "22": "PI", "23": "CE", "24": "RN", "25": "PB", "26": "PE", "27": "AL", "28": "SE", "29": "BA",
           "31": "MG", "32": "ES", "33": "RJ", "35": "SP", "41": "PR", "42": "SC", "43": "RS", "50": "MS",
           "51": "MT", "52": "GO", "53": "DF"}

TRAVA = threading.RLock()
CFG = {"pasta": None, "atraso": 0.0, "verbose": False}
ESTADO = {"protocolo": int(time.time()), "seq_nfse": {}, "lotes": {}, "nfse": {}, "rps": {}}

# ---------------------------------------------------------------- XML helpers
def local(tag):
    return tag.rsplit("}", 1)[-1] if isinstance(tag, str) else ""

def filho(e, *caminho):
    for nome in caminho:
        if e is None:
            return None
        e = next((c for c in e if local(c.tag) == nome), None)
    return e

def texto(e, *caminho):
    e = filho(e, *caminho)
    return (e.text or "").strip() if e is not None else ""

def busca(e, nome):
    return None if e is None else next((d for d in e.iter() if local(d.tag) == nome), None)

def digitos(s):
    return "".join(c for c in s if c.isdigit())

def ler_xml(txt):
    txt = (txt or "").strip().lstrip("\ufeff")
    if txt.startswith("<?xml"):
        txt = txt[txt.index("?>") + 2:]
    return ET.fromstring(txt.encode("utf-8"))

def E(ns, nome, *conteudo, **attrs):
    e = ET.Element("{%s}%s" % (ns, nome) if ns else nome, {k: str(v) for k, v in attrs.items()})
    for c in conteudo:
        if isinstance(c, ET.Element):
            e.append(c)
        elif c is not None:
            e.text = str(c)
    return e

def T(nome, *conteudo, **attrs):
    return E(NS_TIPOS, nome, *conteudo, **attrs)

def copia(e, nome=None):
    """Copies an element tree into the tipos_v03 namespace (by local names), leaving out signatures."""
    n = ET.Element("{%s}%s" % (NS_TIPOS, nome or local(e.tag)), {k: v for k, v in e.attrib.items() if "}" not in k})
    filhos = [c for c in e if isinstance(c.tag, str) and not c.tag.startswith("{%s}" % NS_DSIG)]
    if filhos:
        n.extend(copia(c) for c in filhos)
    else:
        n.text = e.text or ""
    return n

def serializa(e, prefixos, raiz=True):
    def nome(tag):
        if tag.startswith("{"):
            uri, loc = tag[1:].split("}")
            return "%s:%s" % (prefixos[uri], loc)
        return tag
    esc = {"\r": "&#13;"}
    attrs = "".join(' %s="%s"' % (k, escape(v, {**esc, '"': "&quot;"})) for k, v in e.attrib.items())
    if raiz:
        attrs += "".join(' xmlns:%s="%s"' % (p, u) for u, p in prefixos.items())
    tag = nome(e.tag)
    corpo = "".join(serializa(c, prefixos, False) for c in e) if len(e) else escape(e.text or "", esc)
    return "<%s%s>%s</%s>" % (tag, attrs, corpo, tag)

def resposta(op, nome_raiz, filhos, ns_tipos=NS_TIPOS):
    ns = NS_RESP[op]
    raiz = E(ns, nome_raiz, *filhos)
    return '<?xml version="1.0" encoding="UTF-8"?>' + serializa(raiz, {ns: "ns3", ns_tipos: "tipos"})

def erro(codigo, detalhe=""):
    msg, correcao = ERROS[codigo]
    return [codigo, ("%s %s" % (msg, detalhe)).strip(), correcao]

def lista_erros(op, erros):
    return E(NS_RESP[op], "ListaMensagemRetorno", *[T("MensagemRetorno", T("Codigo", c), T("Mensagem", m), T("Correcao", k))
                                                    for c, m, k in erros])

def abrir(msg, raiz_esperada, cabecalho=None):
    """Parses a request message: (document, []) or (None, [E160 error])."""
    try:
        if cabecalho:
            ler_xml(cabecalho)
        doc = ler_xml(msg)
    except ET.ParseError as ex:
        return None, [erro("E160", "XML mal formado: %s." % ex)]
    if local(doc.tag) != raiz_esperada:
        return None, [erro("E160", "Esperado %s, recebido %s." % (raiz_esperada, local(doc.tag)))]
    return doc, []

def assinado(doc):
    """An XML-DSig Signature with SignedInfo and a SignatureValue whose references exist in the document."""
    ids = {v for d in doc.iter() for k, v in d.attrib.items() if local(k) == "Id"}
    for sig in doc.iter("{%s}Signature" % NS_DSIG):
        refs = [r.get("URI", "") for r in sig.iter("{%s}Reference" % NS_DSIG)]
        if filho(sig, "SignedInfo") is not None and texto(sig, "SignatureValue") and refs and \
                all(u == "" or (u.startswith("#") and u[1:] in ids) for u in refs):
            return True
    return False

def agora():
    return datetime.now().replace(microsecond=0).isoformat()

# ---------------------------------------------------------------- state
def salvar():
    if not CFG["pasta"]:
        return
    arq = os.path.join(CFG["pasta"], "estado.json")
    with open(arq + ".tmp", "w", encoding="utf-8") as f:
        json.dump(ESTADO, f, ensure_ascii=False, indent=1)
    os.replace(arq + ".tmp", arq)

def carregar(pasta):
    os.makedirs(pasta, exist_ok=True)
    arq = os.path.join(pasta, "estado.json")
    if os.path.exists(arq):
        with open(arq, encoding="utf-8") as f:
            ESTADO.update(json.load(f))

def chave_rps(cnpj, numero, serie, tipo):
    return "%s|%d|%s|%s" % (cnpj, int(numero), serie.strip(), (tipo or "1").strip())


OBRIGATORIOS = [("IdentificacaoRps", "Numero"), ("IdentificacaoRps", "Serie"), ("IdentificacaoRps", "Tipo"),
                ("DataEmissao",), ("Servico", "Valores", "ValorServicos"), ("Servico", "ItemListaServico"),
                ("Servico", "Discriminacao"), ("Prestador", "Cnpj")]

def validar_rps(inf, pos, cnpj_lote, vistas):
    """Errors of one InfRps, and its RPS key when it can be built."""
    ident = "RPS %s/%s (posição %d):" % (texto(inf, "IdentificacaoRps", "Numero") or "?",
                                         texto(inf, "IdentificacaoRps", "Serie") or "?", pos)
    if inf is None:
        return [erro("E160", "Posição %d: Rps sem InfRps." % pos)], None
    erros = [erro("E20", "%s %s." % (ident, "/".join(c))) for c in OBRIGATORIOS if not texto(inf, *c)]
    if filho(inf, "Tomador") is None:
        erros.append(erro("E20", ident + " Tomador."))
    if erros:
        return erros, None
    numero, dt, valor = texto(inf, "IdentificacaoRps", "Numero"), texto(inf, "DataEmissao"), texto(inf, "Servico", "Valores", "ValorServicos")
    if not numero.isdigit():
        erros.append(erro("E21", "%s Numero '%s'." % (ident, numero)))
    try:
        datetime.fromisoformat(dt)
    except ValueError:
        erros.append(erro("E21", "%s DataEmissao '%s'." % (ident, dt)))
    try:
        if Decimal(valor) <= 0:
            raise InvalidOperation
    except InvalidOperation:
        erros.append(erro("E21", "%s ValorServicos '%s'." % (ident, valor)))
    cnpj = digitos(texto(inf, "Prestador", "Cnpj"))
    if cnpj != cnpj_lote:
        erros.append(erro("E38", "%s CNPJ %s, lote %s." % (ident, cnpj, cnpj_lote)))
    if erros:
        return erros, None
    chave = chave_rps(cnpj, numero, texto(inf, "IdentificacaoRps", "Serie"), texto(inf, "IdentificacaoRps", "Tipo"))
    if chave in ESTADO["rps"] or chave in vistas:
        existente = ESTADO["rps"].get(chave, "").split(":")[-1]
        erros.append(erro("E10", ident + (" NFS-e %s." % existente if existente else " Repetido no lote.")))
    return erros, chave

def processar(protocolo):
    """Turns a received batch into NFS-e, or into situation 3 with its messages."""
    lote = ESTADO["lotes"][protocolo]
    doc = ler_xml(lote["xml"])
    lista = [r for r in (filho(doc, "ListaRps") or []) if local(r.tag) == "Rps"]
    erros, validos, vistas = [], [], set()
    if texto(doc, "QuantidadeRps") != str(len(lista)):
        erros.append(erro("E69", "Informada %s, recebidos %d." % (texto(doc, "QuantidadeRps"), len(lista))))
    if not lista:
        erros.append(erro("E20", "ListaRps sem Rps."))
    for pos, rps in enumerate(lista, 1):
        inf = filho(rps, "InfRps")
        e, chave = validar_rps(inf, pos, lote["cnpj"], vistas)
        erros += e
        vistas.add(chave)
        validos.append((chave, inf))
    if erros:
        lote.update(situacao=3, mensagens=erros)
    else:
        for chave, inf in validos:
            cnpj = lote["cnpj"]
            numero = ESTADO["seq_nfse"].get(cnpj, 0) + 1
            ESTADO["seq_nfse"][cnpj] = numero
            nf = {"numero": numero, "cnpj": cnpj, "im": texto(inf, "Prestador", "InscricaoMunicipal"),
                  "codigo": "".join(secrets.choice(string.ascii_uppercase + string.digits) for _ in range(9)),
                  "emissao": agora(), "protocolo": protocolo, "chave_rps": chave, "cancelamento": None,
                  "rps": serializa(inf, {NS_TIPOS: "tipos"})}
            ESTADO["nfse"]["%s:%d" % (cnpj, numero)] = nf
            ESTADO["rps"][chave] = "%s:%d" % (cnpj, numero)
            lote["nfse"].append("%s:%d" % (cnpj, numero))
        lote["situacao"] = 4
    lote["xml"] = None
    salvar()

def processar_pendentes():
    for prot, lote in list(ESTADO["lotes"].items()):
        if lote["situacao"] == 2 and lote["processar_em"] <= time.time():
            processar(prot)

# ---------------------------------------------------------------- NFS-e XML
def uf(municipio):
    return UF_IBGE.get(municipio[:2], "")

def confirmacao(nf, municipio):
    c = nf["cancelamento"]
    return T("Confirmacao",
             T("Pedido", T("InfPedidoCancelamento",
                           T("IdentificacaoNfse", T("Numero", nf["numero"]), T("Cnpj", nf["cnpj"]),
                             T("InscricaoMunicipal", nf["im"]) if nf["im"] else None, T("CodigoMunicipio", municipio)),
                           T("CodigoCancelamento", c["codigo"]), Id="P%d" % nf["numero"])),
             T("InfConfirmacaoCancelamento", T("Sucesso", "true"), T("DataHora", c["datahora"])),
             Id="C%d" % nf["numero"])

def municipio_prestador(nf, inf):
    return texto(inf, "Servico", "CodigoMunicipio")

def prestador_servico(nf, municipio):
    return T("PrestadorServico",
             T("IdentificacaoPrestador", T("Cnpj", nf["cnpj"]), T("InscricaoMunicipal", nf["im"]) if nf["im"] else None),
             T("RazaoSocial", "PRESTADOR %s" % nf["cnpj"]),
             T("Endereco", T("CodigoMunicipio", municipio), T("Uf", uf(municipio))))

def comp_nfse(nf, ns):
    inf = ler_xml(nf["rps"])
    rps = lambda nome: copia(filho(inf, nome)) if filho(inf, nome) is not None else None
    municipio = municipio_prestador(nf, inf)
    data_rps = texto(inf, "DataEmissao")
    comp = E(ns, "CompNfse", T("Nfse", T(
        "InfNfse", T("Numero", nf["numero"]), T("CodigoVerificacao", nf["codigo"]), T("DataEmissao", nf["emissao"]),
        rps("IdentificacaoRps"), T("DataEmissaoRps", data_rps[:10]), rps("NaturezaOperacao"),
        rps("RegimeEspecialTributacao"), rps("OptanteSimplesNacional"), rps("IncentivadorCultural"),
        T("Competencia", data_rps), rps("Servico"), prestador_servico(nf, municipio),
        copia(filho(inf, "Tomador"), "TomadorServico"), rps("IntermediarioServico"),
        T("OrgaoGerador", T("CodigoMunicipio", municipio), T("Uf", uf(municipio))),
        rps("ConstrucaoCivil"), Id="N%d" % nf["numero"])))
    if nf["cancelamento"]:
        comp.append(T("NfseCancelamento", confirmacao(nf, municipio)))
    return comp

# ---------------------------------------------------------------- operations
def recepcionar_lote(msg, cab):
    op = "RecepcionarLoteRpsV3"
    doc, erros = abrir(msg, "EnviarLoteRpsEnvio", cab)
    lote = filho(doc, "LoteRps")
    if not erros and lote is None:
        erros = [erro("E160", "Elemento LoteRps não encontrado.")]
    if not erros:
        erros = [erro("E160", "LoteRps sem %s." % n) for n in ("NumeroLote", "Cnpj", "QuantidadeRps", "ListaRps")
                 if filho(lote, n) is None or (n != "ListaRps" and not texto(lote, n))]
    if not erros and not assinado(doc):
        erros = [erro("E157")]
    if erros:
        return resposta(op, "EnviarLoteRpsResposta", [lista_erros(op, erros)])
    ESTADO["protocolo"] += 1
    protocolo = str(ESTADO["protocolo"])
    R = NS_RESP[op]
    ESTADO["lotes"][protocolo] = {
        "numero_lote": texto(lote, "NumeroLote"), "cnpj": digitos(texto(lote, "Cnpj")), "recebimento": agora(),
        "processar_em": time.time() + CFG["atraso"], "situacao": 2, "mensagens": [], "nfse": [],
        "xml": serializa(copia(lote), {NS_TIPOS: "tipos"})}
    salvar()
    if CFG["atraso"] <= 0:
        processar(protocolo)
    l = ESTADO["lotes"][protocolo]
    return resposta(op, "EnviarLoteRpsResposta", [E(R, "NumeroLote", l["numero_lote"]),
                                                  E(R, "DataRecebimento", l["recebimento"]), E(R, "Protocolo", protocolo)])

def achar_lote(doc):
    """The batch of the request's Protocolo, when it belongs to the request's Prestador."""
    lote = ESTADO["lotes"].get(texto(doc, "Protocolo"))
    if lote is None or lote["cnpj"] != digitos(texto(doc, "Prestador", "Cnpj")):
        return None, [erro("E86", "Protocolo '%s'." % texto(doc, "Protocolo"))]
    return lote, []

def consultar_situacao(msg, cab):
    op = "ConsultarSituacaoLoteRpsV3"
    doc, erros = abrir(msg, "ConsultarSituacaoLoteRpsEnvio", cab)
    lote, erros = (None, erros) if erros else achar_lote(doc)
    if erros:
        return resposta(op, "ConsultarSituacaoLoteRpsResposta", [lista_erros(op, erros)])
    R = NS_RESP[op]
    return resposta(op, "ConsultarSituacaoLoteRpsResposta",
                    [E(R, "NumeroLote", lote["numero_lote"]), E(R, "Situacao", lote["situacao"])])

def consultar_lote(msg, cab):
    op = "ConsultarLoteRpsV3"
    doc, erros = abrir(msg, "ConsultarLoteRpsEnvio", cab)
    lote, erros = (None, erros) if erros else achar_lote(doc)
    if not erros and lote["situacao"] == 2:
        erros = [erro("E92")]
    if not erros and lote["situacao"] == 3:
        erros = lote["mensagens"]
    if erros:
        return resposta(op, "ConsultarLoteRpsResposta", [lista_erros(op, erros)])
    R = NS_RESP[op]
    return resposta(op, "ConsultarLoteRpsResposta",
                    [E(R, "ListaNfse", *[comp_nfse(ESTADO["nfse"][k], R) for k in lote["nfse"]])])

def consultar_por_rps(msg, cab):
    op = "ConsultarNfsePorRpsV3"
    doc, erros = abrir(msg, "ConsultarNfseRpsEnvio", cab)
    nf = None
    if not erros:
        ident = filho(doc, "IdentificacaoRps")
        numero = texto(ident, "Numero")
        if not numero.isdigit():
            erros = [erro("E21", "IdentificacaoRps/Numero '%s'." % numero)]
        else:
            chave = chave_rps(digitos(texto(doc, "Prestador", "Cnpj")), numero, texto(ident, "Serie"), texto(ident, "Tipo"))
            nf = ESTADO["nfse"].get(ESTADO["rps"].get(chave, ""))
            if nf is None:
                erros = [erro("E4", "RPS %s série %s tipo %s." % (numero, texto(ident, "Serie"), texto(ident, "Tipo")))]
    if erros:
        return resposta(op, "ConsultarNfseRpsResposta", [lista_erros(op, erros)])
    return resposta(op, "ConsultarNfseRpsResposta", [comp_nfse(nf, NS_RESP[op])])

def consultar_nfse(msg, cab):
    """By NumeroNfse and/or PeriodoEmissao{DataInicial, DataFinal} (issue date) of the Prestador."""
    op = "ConsultarNfseV3"
    doc, erros = abrir(msg, "ConsultarNfseEnvio", cab)
    achadas = []
    if not erros:
        numero, periodo = texto(doc, "NumeroNfse"), filho(doc, "PeriodoEmissao")
        try:
            ini, fim = [date.fromisoformat(texto(periodo, n)[:10]) if periodo is not None else None
                        for n in ("DataInicial", "DataFinal")]
            if (numero and not numero.isdigit()) or not (numero or periodo is not None):
                raise ValueError("Informe NumeroNfse (numérico) ou PeriodoEmissao")
        except ValueError as ex:
            erros = [erro("E21", "%s." % ex)]
        achadas = [] if erros else sorted(
            (nf for nf in ESTADO["nfse"].values() if nf["cnpj"] == digitos(texto(doc, "Prestador", "Cnpj")) and
             (not numero or int(numero) == nf["numero"]) and
             (periodo is None or ini <= date.fromisoformat(nf["emissao"][:10]) <= fim)), key=lambda n: n["numero"])
        if not erros and not achadas:
            erros = [erro("E11", "Número '%s'%s." % (numero, ", período informado" if periodo is not None else ""))]
    if erros:
        return resposta(op, "ConsultarNfseResposta", [lista_erros(op, erros)])
    R = NS_RESP[op]
    return resposta(op, "ConsultarNfseResposta", [E(R, "ListaNfse", *[comp_nfse(nf, R) for nf in achadas])])

def cancelar(cnpj, numero, codigo):
    """Marks the NFS-e cancelled: (errors, nfse)."""
    if not numero.isdigit():
        return [erro("E21", "NumeroNfse '%s'." % numero)], None
    nf = ESTADO["nfse"].get("%s:%d" % (cnpj, int(numero)))
    if nf is None:
        return [erro("E11", "NFS-e %s do prestador %s." % (numero, cnpj))], None
    if nf["cancelamento"]:
        return [erro("E79", "Cancelada em %s." % nf["cancelamento"]["datahora"])], None
    nf["cancelamento"] = {"datahora": agora(), "codigo": codigo or "1"}
    salvar()
    return [], nf

def cancelar_v2(msg, cab):
    op = "CancelarNfse"
    R = NS_RESP[op]
    doc, erros = abrir(msg, "CancelarNfseEnvio")
    if not erros and not assinado(doc):
        erros = [erro("E157")]
    if not erros:
        erros, nf = cancelar(digitos(texto(doc, "Prestador", "Cnpj")), texto(doc, "NumeroNfse"), "1")
    if erros:
        c, m, k = erros[0]
        return resposta(op, "CancelarNfseResposta", [E(R, "Sucesso", "false"), E(R, "MensagemRetorno", E(
            NS_TIPOS_V2, "Codigo", c), E(NS_TIPOS_V2, "Mensagem", m), E(NS_TIPOS_V2, "Correcao", k))], NS_TIPOS_V2)
    return resposta(op, "CancelarNfseResposta", [E(R, "Sucesso", "true"), E(R, "DataHora", nf["cancelamento"]["datahora"])],
                    NS_TIPOS_V2)

OPERACOES = {"RecepcionarLoteRpsV3": recepcionar_lote, "ConsultarSituacaoLoteRpsV3": consultar_situacao,
             "ConsultarLoteRpsV3": consultar_lote, "ConsultarNfsePorRpsV3": consultar_por_rps,
             "ConsultarNfseV3": consultar_nfse, "CancelarNfse": cancelar_v2}

# ---------------------------------------------------------------- SOAP over HTTP
def ler_envelope(corpo, soap_action):
    """(operation, {argument local name: text}) from a SOAP 1.1 request."""
    try:
        env = ET.fromstring(corpo)
    except ET.ParseError as ex:
        raise ValueError("Envelope SOAP mal formado: %s" % ex)
    body = busca(env, "Body")
    chamada = next((c for c in body if isinstance(c.tag, str)), None) if body is not None else None
    op = local(chamada.tag) if chamada is not None else soap_action.strip('"').rsplit("/", 1)[-1]
    args = {}
    for arg in (chamada if chamada is not None else []):
        filhos = [c for c in arg if isinstance(c.tag, str)]
        args[local(arg.tag)] = ET.tostring(filhos[0], encoding="unicode") if filhos and not (arg.text or "").strip() \
            else (arg.text or "")
    return op, args

class Tratador(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"   # lets the server answer "Expect: 100-continue"

    def enviar(self, status, texto_resposta, tipo="text/xml; charset=utf-8"):
        dados = texto_resposta.encode("utf-8")
        self.send_response(status)
        self.send_header("Content-Type", tipo)
        self.send_header("Content-Length", str(len(dados)))
        self.end_headers()
        self.wfile.write(dados)

    def falha(self, codigo, mensagem):
        self.enviar(500, '<?xml version="1.0" encoding="utf-8"?><soap:Envelope xmlns:soap="%s"><soap:Body><soap:Fault>'
                         '<faultcode>%s</faultcode><faultstring>%s</faultstring></soap:Fault></soap:Body></soap:Envelope>'
                    % (NS_SOAP, codigo, escape(mensagem)))

    def do_POST(self):
        corpo = self.rfile.read(int(self.headers.get("Content-Length") or 0))
        try:
            op, args = ler_envelope(corpo, self.headers.get("SOAPAction", ""))
        except ValueError as ex:
            return self.falha("soap:Client", str(ex))
        if op not in OPERACOES:
            return self.falha("soap:Client", "Operação não suportada: %s" % op)
        mensagem = args.get("xml") or args.get("Mensagem") or ""
        try:
            with TRAVA:
                processar_pendentes()
                retorno = OPERACOES[op](mensagem, args.get("cabecalho"))
        except Exception as ex:   # a bug here must not look like a service answer
            traceback.print_exc()
            return self.falha("soap:Server", "Erro interno do stub: %s" % ex)
        if CFG["verbose"]:
            print("%s %s -> %s" % (agora(), op, retorno[38:200]), file=sys.stderr, flush=True)
        self.enviar(200, '<?xml version="1.0" encoding="utf-8"?><soap:Envelope xmlns:soap="%s" '
                         'xmlns:xsi="http://www.w3.org/2001/XMLSchema-instance" xmlns:xsd="http://www.w3.org/2001/XMLSchema">'
                         '<soap:Body><%sResponse xmlns="%s"><%sResult>%s</%sResult></%sResponse></soap:Body></soap:Envelope>'
                    % (NS_SOAP, op, NS_WS, op, escape(retorno, {"\r": "&#13;"}), op, op))

    def do_GET(self):
        self.enviar(200, "Ginfes stand-in (ServiceGinfesImpl). Operacoes SOAP: %s\n" % ", ".join(OPERACOES),
                    "text/plain; charset=utf-8")

    def log_message(self, formato, *args):
        if CFG["verbose"]:
            sys.stderr.write("%s %s\n" % (self.address_string(), formato % args))

def main():
    ap = argparse.ArgumentParser(description="Stand-in for the Ginfes NFS-e SOAP web service.")
    ap.add_argument("--port", type=int, default=8085)
    ap.add_argument("--dir", help="folder for estado.json; default: memory only")
    ap.add_argument("--atraso", type=float, default=0.0,
                    help="seconds a batch stays 'not processed' (Situacao 2) before processing; default 0")
    ap.add_argument("-v", "--verbose", action="store_true", help="log every request on stderr")
    a = ap.parse_args()
    CFG.update(pasta=a.dir, atraso=a.atraso, verbose=a.verbose)
    if a.dir:
        carregar(a.dir)
    servidor = ThreadingHTTPServer(("127.0.0.1", a.port), Tratador)
    servidor.daemon_threads = True
    print("Ginfes stub listening on http://127.0.0.1:%d/ServiceGinfesImpl (state: %s)"
          % (servidor.server_address[1], os.path.abspath(a.dir) if a.dir else "memory"), flush=True)
    try:
        servidor.serve_forever()
    except KeyboardInterrupt:
        pass

if __name__ == "__main__":
    main()
