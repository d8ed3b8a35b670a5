// Stand-in for the municipal NFS-e web API: starts ApiPrefeituraModerna on the port given,
// dotnet run --project stubs/api -- <port>
using System;
using System.Threading;

int PORTA = args.Length > 0 ? int.Parse(args[0]) : 5080;
using (var API = new ApiPrefeituraModerna(PORTA))
{
    API.Iniciar();
    Console.WriteLine("API NFS-e ouvindo em http://127.0.0.1:" + PORTA + "/ws/services/");
    Thread.Sleep(Timeout.Infinite);
}
