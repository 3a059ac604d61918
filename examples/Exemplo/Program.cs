// Exemplo: a parte de um programa PAF-ECF que usa a BriraVan. Gera a Redução Z de um dia,
// envia-a ao web service Bloco X (UF 42, homologação) e consulta o recibo recebido.
//   dotnet run --project examples/Exemplo -- <pasta dos XML> <certificado.pfx> <PIN>
using System;
using System.IO;
using BriraVan;
using BriraVan.Basicos;
using BriraVan.XML;

if (args.Length < 3)
{
    Console.WriteLine("Uso: Exemplo <pasta dos XML> <certificado.pfx> <PIN>");
    return 1;
}

Enviar enviar = new Enviar
{
    PastaDestinoXml = Path.GetFullPath(args[0]),
    CaminhoCertificado = Path.GetFullPath(args[1]),
    CertificadoPIN = args[2]
};

// A biblioteca lê os schemas da pasta corrente: a do programa, onde estão junto da DLL
Environment.CurrentDirectory = AppContext.BaseDirectory;

FiscoReducaoZ reducaoZ = new FiscoReducaoZ();
reducaoZ.FiscoEstabelecimento.Ie = "255555555";
reducaoZ.FiscoPafEcf.NumeroCredenciamento = "CRED-0042";
reducaoZ.FiscoEcf.NumeroFabricacao = "BE0123456789";

FiscoDadosReducaoZ dados = reducaoZ.FiscoEcf.FiscoDadosReducaoZ;
dados.DataReferencia = DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd");
dados.DataHoraEmissao = DateTime.Today.AddMinutes(-30).ToString("yyyy-MM-ddTHH:mm:ss");
dados.CRZ = 12;
dados.COO = 3456;
dados.CRO = 1;
dados.VendaBrutaDiaria = 34.5;
dados.GT = 98765.43;

TotalizadorParcial tributado = dados.addTotalizadorParcialNome("T17,00");
tributado.Valor = 30.5;
tributado.ProdutosServicos.addProduto(new FiscoProduto { Descricao = "Arroz 5kg", CodigoProprio = "10", Quantidade = 1, Unidade = "UN", ValorTotalLiquido = 22.5 });
tributado.ProdutosServicos.addProduto(new FiscoProduto { Descricao = "Cafe 500g", CodigoProprio = "11", Quantidade = 2, Unidade = "UN", ValorTotalLiquido = 8 });
TotalizadorParcial isento = dados.addTotalizadorParcialNome("I1");
isento.Valor = 4;
isento.ProdutosServicos.addProduto(new FiscoProduto { Descricao = "Banana", CodigoProprio = "20", Quantidade = 1.25, Unidade = "KG", ValorTotalLiquido = 4 });

FiscoResposta envio = enviar.EnviarConsultarReducaoZ(reducaoZ, "", 42, enumTpAmb.Homologacao);
Console.WriteLine("Envio: " + envio.Codigo + " - " + envio.CodigoDescricao + " - " + envio.Mensagem);
Console.WriteLine("Recibo: " + envio.Recibo);
if (envio.Recibo == "")
    return 1;

FiscoResposta consulta = enviar.EnviarConsultarReducaoZ(null, envio.Recibo, 42, enumTpAmb.Homologacao);
Console.WriteLine("Situação do arquivo: " + consulta.Codigo + " - " + consulta.CodigoDescricao);
return 0;
