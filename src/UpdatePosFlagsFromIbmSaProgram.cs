/*
 * Reads every item record from the IBM SA point-of-sale item file through ManagedRco and copies
 * the selected WIC, WIC CVV, FSA RX and FSA QHP flags onto the matching product store entities.
 * Main checks the command line and the store type, takes the ConsoleApp mutex, then calls DoWork.
 * DoWork starts a read for the configured record length, pulls records until none remain, and
 * saves an entity only when a selected flag differs. Any exception escaping Main is passed to
 * ExceptionHandler and gives exit code -1.
 */
using System;

using NLog;

using SmartGrocer;
using SmartGrocer.Pos.Ibm;
using SmartGrocer.Shared.Biz;
using BizUtils = SmartGrocer.Shared.Biz.Utils;
using SmartGrocer.Shared.Dal.EntityClasses;
using SmartGrocer.Shared.Dal.HelperClasses;
using WELVANIX.Common;


namespace UpdatePosFlagsFromIbmSa
{
    internal class UpdatePosFlagsFromIbmSaProgram
    {
        private static readonly Logger _log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Returns 0 after printing usage or finishing the work, and -1 on a rejected store type,
        /// an unavailable mutex or an exception.
        /// </summary>
        private static int Main(string[] args)
        {
            try
            {
                // Usage is printed when there are no parameters at all, when ? is given, or when f
                // is missing, so f is always present in DoWork.
                using (var ca = new ConsoleApp(args))
                {
                    //@formatter:off
                    if (ca.CommandLineParser.Params.Count == 0 ||
                        ca.CommandLineParser.Params.ContainsKey("?") || 
                        !ca.CommandLineParser.Params.ContainsKey("f"))
                    { 
                        Console.WriteLine("");
                        Console.WriteLine("USAGE: UpdatePosFlagsFromIbmSa -f [1,2,3,4]");
                        Console.WriteLine("       1 = Update Wic");
                        Console.WriteLine("       2 = Update WicCvv");
                        Console.WriteLine("       3 = Update FSA RX");
                        Console.WriteLine("       4 = Update FSA QHP");
                        Console.WriteLine("       ------------------");
                        Console.WriteLine("       0 = All of these");
                        return 0;
                    }

                    // fmClientServer stores are turned away with -1 before the mutex or any POS
                    // connection is touched.
                    if(Settings.Licensing.StoreType == StoreType.fmClientServer)
                    {
                        _log.Info("Only allowed for CS and SS");
                        return -1;
                    }

                    if (!ca.AcquireMutex())
                        return -1;

                    return DoWork(ca);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.Handle(ex);
                return -1;
            }
        }

        /// <summary>
        /// rv is never reassigned, so a run that completes always returns 0.
        /// </summary>
        private static int DoWork(ConsoleApp ca)
        {
            int rv = 0;

            ManagedRco.Connect();

            // The begin call and the read-next call in the loop must use the same record length.
            // If the setting is neither value, no read is begun, itr stays null and the loop exits
            // at once.
            if (Settings.Store.Pos_Ibm_SaItemRecordLength == IbmSAItemRecordLength.Rec46Byte)
                ManagedRco.BeginReadAllItemRecords46Byte();
            else if (Settings.Store.Pos_Ibm_SaItemRecordLength == IbmSAItemRecordLength.Rec56Byte)
                ManagedRco.BeginReadAllItemRecords56Byte();

            using (BizUtils.NewAdapter(ConnectionType.ssRprt))
            {
                var ps = new ProductService(ConnectionType.ssRprt);

                int total = 0;
                int updated = 0;

                while (true)
                {
                    ItemRecord itr = null;
                    if (Settings.Store.Pos_Ibm_SaItemRecordLength == IbmSAItemRecordLength.Rec46Byte)
                        itr = ManagedRco.ReadNextItemRecord46Byte();
                    else if (Settings.Store.Pos_Ibm_SaItemRecordLength == IbmSAItemRecordLength.Rec56Byte)
                        itr = ManagedRco.ReadNextItemRecord56Byte();

                    // A null record marks the end of the item file.
                    if (itr == null)
                        break;

                    // All-zero codes and codes with a colon or dot are skipped before counting, so
                    // they never appear in total.
                    if (itr.ItemCode == "000000000000" || itr.ItemCode.Contains(":") || itr.ItemCode.Contains("."))
                    {
                        continue;
                    }

                    total++;
                    // Progress is logged once per 1000 counted items, e.g. at 3000 the message
                    // reads "3,000 items processed".
                    if(total % 1000 == 0)
                        _log.Info(string.Format("{0:n0} items processed, {1:n0} updated",total,updated));

                    var upc = StringUtils.ExpandUpc(itr.ItemCode);
                    var pse = ps.GetProductStoreEntity(upc);

                    // An entity that IsNew has no stored row for this UPC, so nothing is saved,
                    // though it was already counted in total.
                    if (pse.IsNew)
                        continue;

                    bool changed = false;

                    // f is matched by substring, so "-f 13" updates Wic and the FSA RX flag, and
                    // any value containing 0 updates all four.
                    if (ca.CommandLineParser.Params["f"].Contains("1") || 
                        ca.CommandLineParser.Params["f"].Contains("0"))
                    {
                        if (pse.Wic != itr.WicItem)
                        {
                            pse.Wic = itr.WicItem;
                            changed = true;
                        }
                    }

                    if (ca.CommandLineParser.Params["f"].Contains("2") || 
                        ca.CommandLineParser.Params["f"].Contains("0"))
                    {
                        if (pse.WicCvv != itr.WicCvbItem)
                        {
                            pse.WicCvv = itr.WicCvbItem;
                            changed = true;
                        }
                    }

                    if (ca.CommandLineParser.Params["f"].Contains("4") ||
                        ca.CommandLineParser.Params["f"].Contains("0"))
                    {
                        if (pse.QhpQualifiedHealthcareItem != itr.FsaQhpItem)
                        {
                            pse.QhpQualifiedHealthcareItem = itr.FsaQhpItem;
                            changed = true;
                        }
                    }

                    if (ca.CommandLineParser.Params["f"].Contains("3") ||
                        ca.CommandLineParser.Params["f"].Contains("0"))
                    {
                        if (pse.RxPrescriptionItem != itr.FsaRxItem)
                        {
                            pse.RxPrescriptionItem = itr.FsaRxItem;
                            changed = true;
                        }
                    }

                    // The audit source is set and the entity saved once per record, however many
                    // flags changed; updated counts these saves.
                    if(changed)
                    {
                        pse.AuditSource = "UpdatePosFlagsFromIbmSa";
                        ps.SaveEntity(pse);
                        updated++;
                    }
                }
            }

            return rv;
        }
    }
}
