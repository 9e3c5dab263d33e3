using System.IO;


namespace SmartGrocer.Pos.Ibm;

public enum IbmSAItemRecordLength
{
    Rec46Byte,
    Rec56Byte
}

public class ItemRecord
{
    public string ItemCode { get; set; }
    public bool WicItem { get; set; }
    public bool WicCvbItem { get; set; }
    public bool FsaQhpItem { get; set; }
    public bool FsaRxItem { get; set; }
}

// Reads the controller's item record file. Bytes 0 to 5: the item code, 12 digits packed two to a byte,
// high half first, each read as '0' + its value; byte 6: 1 = WIC, 2 = WIC CVB, 4 = FSA QHP, 8 = FSA RX.
public static class ManagedRco
{
    private static BinaryReader _reader;

    public static void Connect()
    {
        _reader = new BinaryReader(File.OpenRead(Settings.Store.Pos_Ibm_ItemFile));
    }

    public static void BeginReadAllItemRecords46Byte() => _reader.BaseStream.Position = 0;
    public static void BeginReadAllItemRecords56Byte() => _reader.BaseStream.Position = 0;
    public static ItemRecord ReadNextItemRecord46Byte() => ReadNextItemRecord(46);
    public static ItemRecord ReadNextItemRecord56Byte() => ReadNextItemRecord(56);

    private static ItemRecord ReadNextItemRecord(int length)
    {
        var record = _reader.ReadBytes(length);
        if (record.Length < length)
            return null;

        var code = "";
        for (int i = 0; i < 6; i++)
            code += (char)('0' + (record[i] >> 4)) + "" + (char)('0' + (record[i] & 15));

        return new ItemRecord
        {
            ItemCode = code,
            WicItem = (record[6] & 1) != 0,
            WicCvbItem = (record[6] & 2) != 0,
            FsaQhpItem = (record[6] & 4) != 0,
            FsaRxItem = (record[6] & 8) != 0
        };
    }
}
