// Substituto (stand-in) do web service Bloco X da SEF/SC (wsDfeSiv/BlocoX.asmx), que não
// se alcança daqui: não é o serviço real. Serve no endereço dado até ser parado, e a
// BriraVan chega a ele pela variável de ambiente BRIRAVAN_URL_WEBSERVICE.
//   dotnet run --project stubs/BlocoXWebService -- http://127.0.0.1:8642/
using System;
using System.Threading;

string prefixo = args.Length > 0 ? args[0] : "http://127.0.0.1:8642/";
using BlocoXWebService.ServidorBlocoX servidor = new BlocoXWebService.ServidorBlocoX(prefixo);
Console.WriteLine("Substituto do web service Bloco X da SEF/SC ouvindo em " + prefixo);
Thread.Sleep(Timeout.Infinite);
