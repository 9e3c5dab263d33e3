/*
 * Runs the built program as a separate process against a temporary SQLite store and item file,
 * then checks its exit code, its output and the product flags it leaves. Store writes the
 * settings, the products and fixed-length item records. Run starts the program in that directory,
 * and Products reads each row's flags back as digits.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

using Microsoft.Data.Sqlite;
using Xunit;


namespace UpdatePosFlagsFromIbmSa.Tests;

public class ProgramTests
{
    private const string Usage = "USAGE: UpdatePosFlagsFromIbmSa -f";
    /// <summary>
    /// Rows appear in insertion order: two products with no flags, then the fully flagged one,
    /// untagged.
    /// </summary>
    private const string Unchanged = "00000 00000 11110";

    /// <summary>
    /// Each test instance gets a new temporary directory that holds store.db and items.dat.
    /// </summary>
    private readonly string _dir = Directory.CreateTempSubdirectory().FullName;

    // Products after the run: WIC, WIC CVV, FSA RX, FSA QHP as the usage numbers them, then 1 when tagged.
    [Theory]
    [InlineData("csClientServer", 56, "", 0, Usage, Unchanged)]
    [InlineData("csClientServer", 56, "-?", 0, Usage, Unchanged)]
    [InlineData("csClientServer", 56, "-x 1", 0, Usage, Unchanged)]
    [InlineData("fmClientServer", 56, "-f 0", 255, "Only allowed for CS and SS", Unchanged)]
    [InlineData("xxClientServer", 56, "-f 0", 255, "Requested value 'xxClientServer'", Unchanged)]
    [InlineData("csClientServer", 56, "-f 12", 0, "", "11001 00000 11110")]
    [InlineData("csClientServer", 56, "-f 3", 0, "", "00101 00000 11011")]
    [InlineData("ssSingleStore", 46, "-f 0", 0, "", "11111 00000 11011")]
    public void Runs(string storeType, int recordLength, string args, int exitCode, string shown, string products)
    {
        // With -f 3 only FSA RX changes: record flag byte 0f sets it on the first product, 07
        // clears it on the third, and both rows are tagged.
        Store(storeType, recordLength);
        Assert.Equal((exitCode, true), Run(args, shown));
        Assert.Equal(products, Products());
    }

    [Fact]
    public void SecondCopyExits()
    {
        Store("csClientServer", 56);
        // The name matches the entry assembly name that AcquireMutex uses, so the program finds
        // the mutex held and exits with 255.
        using (var mutex = new Mutex(true, "UpdatePosFlagsFromIbmSa"))
        {
            Assert.Equal((255, true), Run("-f 0", ""));
            mutex.ReleaseMutex();
        }
    }

    // Items: both products (the first's check digit is 0), the all-zero code and one the store lacks.
    private void Store(string storeType, int recordLength)
    {
        Sql(File.ReadAllText("Store.sql") + "INSERT INTO Setting VALUES ('StoreType', $0), " +
            "('Pos_Ibm_SaItemRecordLength', $1), ('Pos_Ibm_ItemFile', 'items.dat');" +
            "INSERT INTO ProductStore (Upc) VALUES ('0041331003100'), ('0000000000000');" +
            "INSERT INTO ProductStore VALUES ('0012345678905', 1, 1, 1, 1, NULL)", storeType, "Rec" + recordLength + "Byte");
        // Each string is the 12 packed code digits followed by the flag byte; 0f sets all four
        // flags and 07 sets all but FSA RX. The last code has no ProductStore row, so it adds no
        // product.
        var items = new[] { "0041331003100f", "00123456789007", "0000000000000f", "0036000291450f" };
        File.WriteAllBytes(Path.Combine(_dir, "items.dat"),
            items.SelectMany(item => Convert.FromHexString(item.PadRight(2 * recordLength, '0'))).ToArray());
    }

    private string Products()
    {
        return (string)Sql("SELECT group_concat(Wic || WicCvv || RxPrescriptionItem || QhpQualifiedHealthcareItem || " +
                           "(AuditSource IS 'UpdatePosFlagsFromIbmSa'), ' ') FROM ProductStore");
    }

    private object Sql(string sql, params object[] values)
    {
        using (var con = new SqliteConnection("Data Source=" + Path.Combine(_dir, "store.db")))
        using (var cmd = con.CreateCommand())
        {
            con.Open();
            cmd.CommandText = sql;
            // Values bind in order as $0, $1 and so on.
            for (int i = 0; i < values.Length; i++)
                cmd.Parameters.AddWithValue("$" + i, values[i]);
            // Only the first column of the first row is returned, and setup calls ignore it.
            return cmd.ExecuteScalar();
        }
    }

    private (int, bool) Run(string args, string expected)
    {
        var start = new ProcessStartInfo("dotnet", AppContext.BaseDirectory + "UpdatePosFlagsFromIbmSa.dll " + args)
        {
            WorkingDirectory = _dir,
            RedirectStandardOutput = true
        };
        using (var process = Process.Start(start))
        {
            // Reading all output before WaitForExit keeps a full output pipe from stalling the
            // child process.
            var shown = process.StandardOutput.ReadToEnd().Contains(expected);
            process.WaitForExit();
            return (process.ExitCode, shown);
        }
    }
}
