// Does what the Delphi MIDAS client does with KNmChepnBD.KNmChepn:
// dotnet run --project example -- HOST PORT USER PASSWORD
using System;
using KNmChepnBD;

KNmChepn l_server = new KNmChepn();
// The server must be set before ProgramLogin, and the login must succeed before other calls, which
// the server otherwise answers with a fault.
l_server.Set_Appserver(args[0], args[1]);

object l_dataOut;
string l_txtError;
int l_nLogin = l_server.ProgramLogin(new object[] { args[2], args[3] }, out l_dataOut, out l_txtError);
// On 0 the output is an object array, joined for display; otherwise the error text is shown.
Console.WriteLine("ProgramLogin: " + l_nLogin + " " + (l_nLogin == 0 ? string.Join(", ", (object[])l_dataOut) : l_txtError));

object l_ownerData = null;
int l_nErrores;
object[] l_delta = { new object[] { 1, "Ana" }, new object[] { 2, "Luis" } };
l_server.AS_ApplyUpdates("Empleados", l_delta, -1, out l_nErrores, ref l_ownerData);
Console.WriteLine("AS_ApplyUpdates: " + l_nErrores + " errores");

int l_nRegistros;
object l_params = DBNull.Value;
// A count of -1 asks for every row of the table.
object l_registros = l_server.AS_GetRecords("Empleados", -1, out l_nRegistros, 0, null, ref l_params, ref l_ownerData);
Console.WriteLine("AS_GetRecords: " + l_nRegistros + " registros");
foreach (object[] l_fila in (object[])l_registros)
{
    Console.WriteLine("  " + string.Join(", ", l_fila));
}

Console.WriteLine("BuscarFechaServidor: " + l_server.BuscarFechaServidor());
l_server.Dispose();
