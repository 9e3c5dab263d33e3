/*
 * Reads named settings as text from the Setting table on the ssRprt connection, opening a new
 * connection on every property read, and parses enum settings by member name.
 */
using System;

using SmartGrocer.Pos.Ibm;
using SmartGrocer.Shared.Biz;
using SmartGrocer.Shared.Dal.HelperClasses;


namespace SmartGrocer;

public enum StoreType
{
    fmClientServer,
    csClientServer,
    ssSingleStore
}

// The rows of the Setting table; enum values stand there by their names.
public static class Settings
{
    public static class Licensing
    {
        /// <summary>
        /// Enum.Parse throws ArgumentException for a name that is not a member, such as
        /// xxClientServer.
        /// </summary>
        public static StoreType StoreType => Enum.Parse<StoreType>(Read("StoreType"));
    }

    public static class Store
    {
        public static IbmSAItemRecordLength Pos_Ibm_SaItemRecordLength => Enum.Parse<IbmSAItemRecordLength>(Read("Pos_Ibm_SaItemRecordLength"));
        public static string Pos_Ibm_ItemFile => Read("Pos_Ibm_ItemFile");
    }

    private static string Read(string name)
    {
        using (var con = Utils.NewConnection(ConnectionType.ssRprt))
        using (var cmd = con.CreateCommand())
        {
            cmd.CommandText = "SELECT Value FROM Setting WHERE Name = $name";
            cmd.Parameters.AddWithValue("$name", name);
            // ExecuteScalar gives the Value of the first matching row, or null when no row has
            // that name.
            return (string)cmd.ExecuteScalar();
        }
    }
}
