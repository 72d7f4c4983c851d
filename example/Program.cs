// Does the part of the client program that loads KNmTabpgBD: it finds the class by its ProgId,
// holds it through IProxyService and Midas.IAppServer, and makes a few calls.
// Usage: dotnet run --project example -- HOST PORT USER
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using KNmTabpgBD;

Type type = typeof(IProxyService).Assembly.GetTypes()
    .First(t => t.GetCustomAttribute<ProgIdAttribute>()?.Value == "KNmTabpgBD.KNmTabpg");
object proxy = Activator.CreateInstance(type);
IProxyService service = (IProxyService)proxy;
Midas.IAppServer appServer = (Midas.IAppServer)proxy;
try
{
    service.Set_Appserver(args[0], args[1]);
    int code = service.ProgramLogin(new object[] { args[2] }, out object output, out string error);
    Console.WriteLine($"ProgramLogin: {code} {Show(output)} {error}");

    object parameters = 5;
    object ownerData = null;
    object records = appServer.AS_GetRecords("Empleados", -1, out int recsOut, 0,
        "SELECT * FROM empleados WHERE id = :id", ref parameters, ref ownerData);
    Console.WriteLine($"AS_GetRecords: {Show(records)} RecsOut {recsOut}");

    int rows = service.EjecutarSQL(new object[] { "SELECT nombre FROM empleados WHERE id = :id", 5 },
        out object sqlOutput, out string sqlError);
    Console.WriteLine($"EjecutarSQL: {rows} {Show(sqlOutput)} {sqlError}");

    Console.WriteLine($"BuscarFechaServidor: {service.BuscarFechaServidor()}");
}
catch (COMException exception)
{
    Console.WriteLine(exception.Message);
}
finally
{
    ((IDisposable)proxy).Dispose();
}

static string Show(object value) =>
    value is object[] items ? "{" + string.Join(", ", items.Select(Show)) + "}" : value?.ToString() ?? "null";
