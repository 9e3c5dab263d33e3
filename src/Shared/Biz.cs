/*
 * Opens SQLite connections from connection strings named after a ConnectionType member, then reads
 * and updates product flags in ProductStore. NewAdapter opens a connection and registers it in
 * Adapters. A ProductService takes that connection when it is built and runs every command on it,
 * so NewAdapter must come first for the same type.
 */
using System;
using System.Collections.Generic;
using System.Configuration;

using Microsoft.Data.Sqlite;

using SmartGrocer.Shared.Dal.EntityClasses;
using SmartGrocer.Shared.Dal.HelperClasses;


namespace SmartGrocer.Shared.Biz;

public static class Utils
{
    /// <summary>
    /// Holds one shared open connection per type; a second NewAdapter call replaces the entry, and
    /// disposing the adapter closes the connection but leaves the entry in place.
    /// </summary>
    internal static readonly Dictionary<ConnectionType, SqliteConnection> Adapters = new();

    public static SqliteConnection NewConnection(ConnectionType connectionType)
    {
        // The config key is the enum member name, for example ssRprt; the connection comes back
        // open and the caller owns it.
        var con = new SqliteConnection(ConfigurationManager.ConnectionStrings[connectionType.ToString()].ConnectionString);
        con.Open();
        return con;
    }

    // Services of that connection type work through the adapter until it is disposed.
    public static IDisposable NewAdapter(ConnectionType connectionType)
    {
        return Adapters[connectionType] = NewConnection(connectionType);
    }
}

public class ProductService
{
    private readonly SqliteConnection _con;

    public ProductService(ConnectionType connectionType)
    {
        // The dictionary indexer throws KeyNotFoundException when no adapter of this type was
        // made.
        _con = Utils.Adapters[connectionType];
    }

    public ProductStoreEntity GetProductStoreEntity(string upc)
    {
        using (var cmd = _con.CreateCommand())
        {
            cmd.CommandText = "SELECT * FROM ProductStore WHERE Upc = $upc";
            cmd.Parameters.AddWithValue("$upc", upc);
            using (var reader = cmd.ExecuteReader())
            {
                // A missing UPC yields an entity marked IsNew with all flags false rather than
                // null.
                if (!reader.Read())
                    return new ProductStoreEntity { Upc = upc, IsNew = true };

                return new ProductStoreEntity
                {
                    Upc = upc,
                    Wic = reader.GetBoolean(1),
                    WicCvv = reader.GetBoolean(2),
                    QhpQualifiedHealthcareItem = reader.GetBoolean(3),
                    RxPrescriptionItem = reader.GetBoolean(4)
                };
            }
        }
    }

    public void SaveEntity(ProductStoreEntity pse)
    {
        using (var cmd = _con.CreateCommand())
        {
            // Only updates existing rows: a UPC with no row changes nothing and no row is
            // inserted, and AuditSource is written from the entity.
            cmd.CommandText = "UPDATE ProductStore SET Wic = $wic, WicCvv = $wicCvv, QhpQualifiedHealthcareItem = $qhp, " +
                              "RxPrescriptionItem = $rx, AuditSource = $source WHERE Upc = $upc";
            cmd.Parameters.AddWithValue("$wic", pse.Wic);
            cmd.Parameters.AddWithValue("$wicCvv", pse.WicCvv);
            cmd.Parameters.AddWithValue("$qhp", pse.QhpQualifiedHealthcareItem);
            cmd.Parameters.AddWithValue("$rx", pse.RxPrescriptionItem);
            cmd.Parameters.AddWithValue("$source", pse.AuditSource);
            cmd.Parameters.AddWithValue("$upc", pse.Upc);
            cmd.ExecuteNonQuery();
        }
    }
}
