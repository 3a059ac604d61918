/*
 * Holds the object model that XmlSerializer maps to the Redução Z message. ReducaoZ writes its
 * version as an attribute and wraps FiscoReducaoZ as the element Mensagem, which holds the
 * establishment, PAF-ECF and ECF data down to the partial totals with their products and services.
 * Constructors build every child object and list, so callers can fill nested fields at once.
 * Numbers and dates live in typed properties marked XmlIgnore, while paired String properties
 * format them on serialization and parse them on deserialization. The two add methods on
 * FiscoDadosReducaoZ merge into, or return, an existing totalizer with the same name instead of
 * adding a second one.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using BriraVan.Basicos;

namespace BriraVan
{
	namespace XML
	{

        /// <summary>
        /// Outer envelope for the message: Versao becomes an attribute of the root and the payload
        /// becomes its child element Mensagem.
        /// </summary>
        [ClassInterface(ClassInterfaceType.AutoDual)]
        public class ReducaoZ
		{
			[System.Xml.Serialization.XmlAttribute]
			public string Versao { get; set; }

			[System.Xml.Serialization.XmlElement("Mensagem")]
			public FiscoReducaoZ FiscoReducaoZ { get; set; }

			/// <summary>
			/// Método construtor
			/// </summary>
			public ReducaoZ()
			{
				// Every new instance takes Versao from Versoes unless the caller overwrites it
				// afterwards.
				this.Versao = Versoes.VersaoXMLReducaoZ;
				this.FiscoReducaoZ = new FiscoReducaoZ();
			}

		}
        /// <summary>
        /// AutoDispatch exposes only a late-bound dispatch interface to COM, unlike the AutoDual
        /// classes here. The XmlRoot name matches the element name ReducaoZ gives this object, so
        /// the payload is written under Mensagem whether it is serialized alone or wrapped.
        /// </summary>
        [ClassInterface(ClassInterfaceType.AutoDispatch)]
        [System.Xml.Serialization.XmlRoot("Mensagem")]
		public class FiscoReducaoZ: iFiscoReducaoZ
        {
			[System.Xml.Serialization.XmlElement("Estabelecimento")]
			public FiscoEstabelecimento FiscoEstabelecimento { get; set; }
			[System.Xml.Serialization.XmlElement("PafEcf")]
			public FiscoPafEcf FiscoPafEcf { get; set; }
			[System.Xml.Serialization.XmlElement("Ecf")]
			public FiscoEcf FiscoEcf { get; set; }

			/// <summary>
			/// Método construtor
			/// </summary>
			public FiscoReducaoZ()
            {
				// Children exist from the start so callers can set nested fields directly;
				// assigning null to one makes the serializer leave out that element.
				this.FiscoEstabelecimento = new FiscoEstabelecimento();
				this.FiscoPafEcf = new FiscoPafEcf();
				this.FiscoEcf = new FiscoEcf();
            }
        }
        [ClassInterface(ClassInterfaceType.AutoDual)]
        public class FiscoEstabelecimento : iFiscoEstabelecimento
        {
            /// <summary>
            /// Has no XmlElement, so it is written as an element named Ie after the property.
            /// </summary>
            public string Ie { get; set; }

            /// <summary>
            /// Método Construtor
            /// </summary>
            public FiscoEstabelecimento()
			{
				this.Ie = string.Empty;
			}
        }

		[ClassInterface(ClassInterfaceType.AutoDual)]
		public class FiscoPafEcf : iFiscoPafEcf
        {
			public string NumeroCredenciamento { get; set; }
			/// <summary>
			///  Método construtor
			/// </summary>
			public FiscoPafEcf()
            {
				this.NumeroCredenciamento = string.Empty;
            }
        }
        [ClassInterface(ClassInterfaceType.AutoDual)]
        public class FiscoEcf : iFiscoEcf
        {
			public string NumeroFabricacao { get; set; }
			[System.Xml.Serialization.XmlElement("DadosReducaoZ")]
			public FiscoDadosReducaoZ FiscoDadosReducaoZ { get; set; }

			/// <summary>
			/// Metodo construtor
			/// </summary>
			public FiscoEcf()
            {
				this.NumeroFabricacao = string.Empty;
				this.FiscoDadosReducaoZ = new FiscoDadosReducaoZ();
			}
        }
        [ClassInterface(ClassInterfaceType.AutoDual)]
        public class FiscoDadosReducaoZ : iFiscoDadosReducaoZ
        {


            /// <summary>
            /// The dates are kept as text in DataReferencia and DataHoraEmissao, and only the
            /// String twins reach the XML, each passed through the ToDate extension with its own
            /// pattern. The twins need both accessors because XmlSerializer only handles public
            /// read/write properties.
            /// </summary>
            [System.Xml.Serialization.XmlIgnore]
			public string DataReferencia { get; set; }
			[System.Xml.Serialization.XmlElement("DataReferencia")]
			public string DataReferenciaString
			{
				get
				{
					return this.DataReferencia.ToDate("yyyy-MM-dd");
				}
				set
				{
					// Deserialization stores the text form of ToDate()'s result, so DataReferencia
					// need not keep the exact spelling found in the XML.
					this.DataReferencia = value.ToDate().ToString();
				}
			}
			[System.Xml.Serialization.XmlIgnore]
			public string DataHoraEmissao { get; set; }
			[System.Xml.Serialization.XmlElement("DataHoraEmissao")]
			public string DataHoraEmissaoString
			{
				get
				{
					return this.DataHoraEmissao.ToDate("yyyy-MM-ddTHH:mm:ss");
				}
				set
				{
					this.DataHoraEmissao = value.ToDate().ToString();
				}
			}

			/// <summary>
			/// The counters are ints in code but fixed-width strings in XML: the getter applies
			/// FormatarTexto with a width and '0', then Right with the same width (4 here, 9 for
			/// COO, 3 for CRO).
			/// </summary>
			[System.Xml.Serialization.XmlIgnore]
			public int CRZ { get; set; }
			[System.Xml.Serialization.XmlElement("CRZ")]
			public string CRZString
			{
				get
				{
					return this.CRZ.ToString().FormatarTexto(4, '0').Right(4);
				}
				set
				{
					// Convert.ToInt32 turns a null string into 0 but throws on empty or
					// non-numeric text, which makes the whole deserialization fail.
					this.CRZ = Convert.ToInt32(value);
				}
			}

			[System.Xml.Serialization.XmlIgnore]
			public int COO { get; set; }
			[System.Xml.Serialization.XmlElement("COO")]
			public string COOString
			{
				get
				{
					return this.COO.ToString().FormatarTexto(9, '0').Right(9);
				}
				set
				{
					this.COO = Convert.ToInt32(value);
				}
			}

			[System.Xml.Serialization.XmlIgnore]
			public int CRO { get; set; }
			[System.Xml.Serialization.XmlElement("CRO")]
			public string CROString
			{
				get
				{
					return this.CRO.ToString().FormatarTexto(3, '0').Right(3);
				}
				set
				{
					this.CRO = Convert.ToInt32(value);
				}
			}

			/// <summary>
			/// VendaBrutaDiaria and GT travel as digit strings: the getter removes every comma and
			/// period from the Formatar("N2") text, then pads it with FormatarTexto to 14
			/// characters here and 18 for GT.
			/// </summary>
			[System.Xml.Serialization.XmlIgnore]
			public double VendaBrutaDiaria { get; set; }
			[System.Xml.Serialization.XmlElement("VendaBrutaDiaria")]
			public string VendaBrutaDiariaString
			{
				get
				{
					return this.VendaBrutaDiaria.Formatar("N2").Replace(",", "").Replace(".", "").FormatarTexto(14, '0');
				}
				set
				{
					this.VendaBrutaDiaria = Convert.ToDouble(value)/100;
				}
			}

			[System.Xml.Serialization.XmlIgnore]
			public double GT { get; set; }
			[System.Xml.Serialization.XmlElement("GT")]
			public string GTString
			{
				get
				{
					return this.GT.Formatar("N2").Replace(",", "").Replace(".", "").FormatarTexto(18, '0');
				}
				set
				{
					this.GT = Convert.ToDouble(value)/100;
				}
			}

			/// <summary>
			/// Unlike the flat product and service lists, these items sit inside a
			/// TotalizadoresParciais wrapper element, one TotalizadorParcial element for each.
			/// </summary>
			[System.Xml.Serialization.XmlArray("TotalizadoresParciais")]
			[System.Xml.Serialization.XmlArrayItem("TotalizadorParcial")]
			public List<TotalizadorParcial> TotalizadoresParciais { get; set; }

			/// <summary>
			/// Método construtor
			/// </summary>
			public FiscoDadosReducaoZ()
            {
				this.DataReferencia = string.Empty;
				this.DataHoraEmissao = string.Empty;
				this.CRZ = 0;
				this.COO = 0;
				this.CRO = 0;
				this.VendaBrutaDiaria = 0;
				this.GT = 0;
				// The list starts empty, not null, so the add methods below can search it right
				// away.
				this.TotalizadoresParciais = new List<TotalizadorParcial>();
            }
			/// <summary>
			/// Matches entries by Nome with an exact, case-sensitive comparison and appends totParc
			/// when no entry has that name. If that same instance is already in the list, nothing
			/// changes, so adding it twice does not double its value.
			/// </summary>
			public void addTotalizadorParcial(TotalizadorParcial totParc)
			{
				//Procura dentro da lista se ja tem algum item com o mesmo nome passado.
				TotalizadorParcial tot = TotalizadoresParciais.Find(
					delegate(TotalizadorParcial totalizador)
					{
						return totalizador.Nome == totParc.Nome;
					}
				);
				if (tot == null)
				{
					TotalizadoresParciais.Add(totParc);
				}
				else if (tot != totParc)
				{
					//O do chamador toma o lugar do existente, com o valor e os itens deste.
					totParc.Valor += tot.Valor;
					// Existing items go in front, so the order is old then new. For example, an
					// old T1 holding 10.00 and product A plus a new T1 holding 5.00 and product B
					// leaves the new object with 15.00 and A, B.
					totParc.ProdutosServicos.FiscoProduto.InsertRange(0, tot.ProdutosServicos.FiscoProduto);
					totParc.ProdutosServicos.FiscoServico.InsertRange(0, tot.ProdutosServicos.FiscoServico);
					// Writing at the old index keeps the totalizer's position; the caller's
					// object, now changed, becomes the list entry.
					TotalizadoresParciais[TotalizadoresParciais.IndexOf(tot)] = totParc;
				}
			}
			/// <summary>
			/// Returns the first entry with this name, or appends and returns a new empty one, so
			/// callers fill the result in place.
			/// </summary>
			public TotalizadorParcial addTotalizadorParcialNome(string nome)
			{
				//Procura dentro da lista se ja tem algum item com o mesmo nome passado.
				TotalizadorParcial tot = TotalizadoresParciais.Find(
					delegate(TotalizadorParcial totalizador)
					{
						return totalizador.Nome == nome;
					}
				);
				if (tot == null)
				{
					tot = new TotalizadorParcial
					{
						Nome = nome
					};
					TotalizadoresParciais.Add(tot);
				}

				return tot;
			}
		}
        [ClassInterface(ClassInterfaceType.AutoDual)]
        public class TotalizadorParcial : iTotalizadorParcial
        {
			public string Nome { get; set; }
			[System.Xml.Serialization.XmlIgnore]
			public double Valor { get; set; }
			[System.Xml.Serialization.XmlElement("Valor")]
			public string ValorString
			{
				get
				{
					return this.Valor.Formatar("0.00");
				}
				set
				{
					this.Valor = Convert.ToDouble(value);
				}
			}

			public ProdutosServicos ProdutosServicos { get; set; }

			/// <summary>
			/// Método construtor
			/// </summary>
			public TotalizadorParcial()
            {
				this.Nome = string.Empty;
				this.Valor = 0;
				this.ProdutosServicos = new ProdutosServicos();
			}
        }
        [ClassInterface(ClassInterfaceType.AutoDual)]
        public class ProdutosServicos : iProdutosServicos
        {
			/// <summary>
			/// XmlElement on a list makes XmlSerializer write each item as a repeated Produto or
			/// Servico element directly under ProdutosServicos, with no wrapper.
			/// </summary>
			[System.Xml.Serialization.XmlElement("Produto")]
			public List<FiscoProduto> FiscoProduto { get; set; }
			[System.Xml.Serialization.XmlElement("Servico")]
			public List<FiscoServico> FiscoServico { get; set; }

			/// <summary>
			/// Método construtor
			/// </summary>
			public ProdutosServicos()
            {
				this.FiscoProduto = new List<FiscoProduto>();
				this.FiscoServico = new List<FiscoServico>();
            }
			public void addProduto(FiscoProduto prod)
            {
				this.FiscoProduto.Add(prod);

			}
			public void addServico(FiscoServico serv)
            {
				this.FiscoServico.Add(serv);
            }
        }
        [ClassInterface(ClassInterfaceType.AutoDual)]
        public class FiscoProduto : iFiscoProduto
        {
			public string Descricao { get; set; }
			public string CodigoGTIN { get; set; }
			public string CodigoCEST { get; set; }
			public string CodigoNCMSH { get; set; }
			public string CodigoProprio { get; set; }
			/// <summary>
			/// The quantity and amounts follow the same scheme as Valor: a double the serializer
			/// ignores, and a string twin formatted with "0.00".
			/// </summary>
			[System.Xml.Serialization.XmlIgnore]
			public double Quantidade { get; set; }
			[System.Xml.Serialization.XmlElement("Quantidade")]
			public string QuantidadeString
			{
				get
				{
					return this.Quantidade.Formatar("0.00");
				}
				set
				{
					this.Quantidade = Convert.ToDouble(value);
				}
			}
			public string Unidade { get; set; }
			[System.Xml.Serialization.XmlIgnore]
			public double ValorDesconto { get; set; }
			[System.Xml.Serialization.XmlElement("ValorDesconto")]
			public string ValorDescontoString
			{
				get
				{
					return this.ValorDesconto.Formatar("0.00");
				}
				set
				{
					this.ValorDesconto = Convert.ToDouble(value);
				}
			}
			[System.Xml.Serialization.XmlIgnore]
			public double ValorAcrescimo { get; set; }
			[System.Xml.Serialization.XmlElement("ValorAcrescimo")]
			public string ValorAcrescimoString
			{
				get
				{
					return this.ValorAcrescimo.Formatar("0.00");
				}
				set
				{
					this.ValorAcrescimo = Convert.ToDouble(value);
				}
			}
			[System.Xml.Serialization.XmlIgnore]
			public double ValorCancelamento { get; set; }
			[System.Xml.Serialization.XmlElement("ValorCancelamento")]
			public string ValorCancelamentoString
			{
				get
				{
					return this.ValorCancelamento.Formatar("0.00");
				}
				set
				{
					this.ValorCancelamento = Convert.ToDouble(value);
				}
			}
			[System.Xml.Serialization.XmlIgnore]
			public double ValorTotalLiquido { get; set; }
			[System.Xml.Serialization.XmlElement("ValorTotalLiquido")]
			public string ValorTotalLiquidoString
			{
				get
				{
					return this.ValorTotalLiquido.Formatar("0.00");
				}
				set
				{
					this.ValorTotalLiquido = Convert.ToDouble(value);
				}
			}

			/// <summary>
			/// Método Construtor
			/// </summary>
			public FiscoProduto()
            {
				this.Descricao = string.Empty;
				this.CodigoGTIN = string.Empty;
				this.CodigoCEST = string.Empty;
				// CodigoNCMSH and CodigoProprio start as "0", while the other text fields start as
				// empty strings.
				this.CodigoNCMSH = "0";
				this.CodigoProprio = "0";
				this.Quantidade = 0;
				this.Unidade = string.Empty;
				this.ValorAcrescimo = 0;
				this.ValorCancelamento = 0;
				this.ValorDesconto = 0;
				this.ValorTotalLiquido = 0;
			}
		}
	}
}
