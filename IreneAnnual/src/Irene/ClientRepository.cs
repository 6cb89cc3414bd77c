/*
 * Loads customers whose Activo is 1 from the SACLIE table into Cliente structs. LoadClientes
 * selects code, name, balance and email, reads each RecordRow through the static typed columns,
 * and calls CompleteRead once the row is copied. The static schema is declared before the columns
 * so that it exists when their constructors register with it.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using FenviNia;

namespace Irene {
class ClientRepository {

    // SACLIE
    //    CodClie;
    //    Descrip;
    //    Saldo;
    //    Activo;
    //    Email;

    internal const string ClienteTableName = "SACLIE";

    public static List<Cliente> LoadClientes(SqlConnection conn)
    {
        TableQuery query = TableQuery.Create(ClienteTableName);

        query.SelectColumns(CodeColumn, NameColumn, BalanceColumn, EmailColumn).AddCondition(ActiveColumn, 1);

        List<RecordRow> rows = query.ReadAll(conn, Schema);
        List<Cliente> clientes = new List<Cliente>();

        foreach (RecordRow row in rows)
        {
            // Cliente is a struct, so default starts with null strings and a zero balance until
            // the fields are filled.
            Cliente cliente = default(Cliente);
            cliente.Code = CodeColumn.ReadString(row);
            cliente.Name = NameColumn.ReadString(row);
            cliente.Balance = BalanceColumn.ReadDecimal(row);
            cliente.Email = EmailColumn.ReadString(row);
            clientes.Add(cliente);
            row.CompleteRead();
        }

        return clientes;
    }

    internal static QuerySchema Schema = new QuerySchema();

    internal static TextField CodeColumn = new TextField(Schema, "CodClie", 15);

    internal static TextField NameColumn = new TextField(Schema, "Descrip", 60);

    internal static DecimalColumn BalanceColumn = new DecimalColumn(Schema, "Saldo");

    internal static IntField ActiveColumn = new IntField(Schema, "Activo");

    internal static TextField EmailColumn = new TextField(Schema, "Email", 60);
}

struct Cliente {

    internal string Code;
    internal string Email;
    internal string Name;
    internal decimal Balance;

    /// <summary>
    /// Joins code and name, so C01 and North give "C01 / North".
    /// </summary>
    internal string getLongAlias()
    {
        return Code + " / " + Name;
    }
}

}
