using System;
using System.Collections.ObjectModel;
using System.Net;
using System.Windows.Media.Imaging;

using ModelServerTypes;

using Telnedex.ServiceTypes.PrinterStatus;
using Telnedex.Units;

namespace Telnedex.ServiceLayer.PrinterStatus
{
    public class DesignPrinterStatusService : IPrinterStatusService
    {
        /// <summary>
        /// Starts at the enum's default value, which is what the first UnitSystem assignment is
        /// compared against.
        /// </summary>
        private UnitSystems unitSystem;

        /// <summary>
        /// Zero-length time passed to each entry that has no part under way.
        /// </summary>
        private TimeSpan noTime = new TimeSpan(0);

        /// <summary>
        /// Created once in the constructor and handed out by reference, so edits to its items are
        /// seen by every caller.
        /// </summary>
        private ObservableCollection<PrinterStatusItem> statusList;

        private Uri imgSoloIdleSmall = new Uri(@"..\Images\SoloStatus-64\Solo-Idle.png", UriKind.Relative);
        private Uri imgSoloOfflineSmall = new Uri(@"..\Images\SoloStatus-64\Solo-Offline.png", UriKind.Relative);
        private Uri imgSoloOOMSmall = new Uri(@"..\Images\SoloStatus-64\Solo-OOM.png", UriKind.Relative);
        private Uri imgSoloPartDoneSmall = new Uri(@"..\Images\SoloStatus-64\Solo-PartDone.png", UriKind.Relative);
        private Uri imgSoloPausedSmall = new Uri(@"..\Images\SoloStatus-64\Solo-Paused.png", UriKind.Relative);
        private Uri imgSoloPrintingSmall = new Uri(@"..\Images\SoloStatus-64\Solo-Printing.png", UriKind.Relative);
        private Uri imgSoloErrorSmall = new Uri(@"..\Images\SoloStatus-64\Solo-Error.png", UriKind.Relative);
        private Uri imgSoloPartCanceledSmall = new Uri(@"..\Images\SoloStatus-64\Solo-PartCanceled.png", UriKind.Relative);

        private Uri imgSoloIdleLarge = new Uri(@"..\Images\SoloStatus-128\Solo-Idle.png", UriKind.Relative);
        private Uri imgSoloOfflineLarge = new Uri(@"..\Images\SoloStatus-128\Solo-Offline.png", UriKind.Relative);
        private Uri imgSoloOOMLarge = new Uri(@"..\Images\SoloStatus-128\Solo-OOM.png", UriKind.Relative);
        private Uri imgSoloPartDoneLarge = new Uri(@"..\Images\SoloStatus-128\Solo-PartDone.png", UriKind.Relative);
        private Uri imgSoloPausedLarge = new Uri(@"..\Images\SoloStatus-128\Solo-Paused.png", UriKind.Relative);
        private Uri imgSoloPrintingLarge = new Uri(@"..\Images\SoloStatus-128\Solo-Printing.png", UriKind.Relative);
        private Uri imgSoloErrorLarge = new Uri(@"..\Images\SoloStatus-128\Solo-Error.png", UriKind.Relative);
        private Uri imgSoloPartCanceledLarge = new Uri(@"..\Images\SoloStatus-128\Solo-PartCanceled.png", UriKind.Relative);
        /// <summary>
        /// Passed as the second image argument to every entry, whatever its state.
        /// </summary>
        private Uri imgSoloNoStatusLarge = new Uri(@"..\Images\Printer States\128x128\Solo.png", UriKind.Relative);
        private Uri oomImage = new Uri(@"..\Images\OOMWarningImage-24x24.png", UriKind.Relative);

        public DesignPrinterStatusService()
        {
            statusList = new ObservableCollection<PrinterStatusItem>();

            // One Uri instance shared by all ten entries as their last argument.
            Uri oomWarnUri = new Uri(@"..\Images\OOMWarningImage-24x24.png", UriKind.Relative);

            // Entries with no part pass an empty part name, 0, noTime and a null thumbnail; the
            // two numbers before the last argument differ per entry.
            statusList.Add(new PrinterStatusItem(PrinterTypes.Solo, "Alex's Printer", "copy room", new IPAddress(new byte[] { 127, 0, 0, 1 }), imgSoloIdleLarge, imgSoloNoStatusLarge, imgSoloIdleSmall,
                "Idle", "", 0, noTime, false,
                null, 14, 100, oomWarnUri));

            statusList.Add(new PrinterStatusItem(PrinterTypes.Solo, "MechEng Printer", "copy room", new IPAddress(new byte[] { 127, 0, 0, 1 }), imgSoloPrintingLarge, imgSoloNoStatusLarge, imgSoloPrintingSmall,
                "Printing", "CoffeeCup", 15, new TimeSpan(4, 10, 0), false,
                new BitmapImage(new Uri(@"..\Images\Parts-64\CoffeeCup.png", UriKind.Relative)), 28, 92, oomWarnUri));

            statusList.Add(new PrinterStatusItem(PrinterTypes.Solo, "Sam's Printer", "copy room", new IPAddress(new byte[] { 127, 0, 0, 1 }), imgSoloPausedLarge, imgSoloNoStatusLarge, imgSoloPausedSmall,
                "Paused", "Putter", 48, new TimeSpan(2, 30, 0), false,
                new BitmapImage(new Uri(@"..\Images\Parts-64\Putter.png", UriKind.Relative)), 67, 4, oomWarnUri));

            statusList.Add(new PrinterStatusItem(PrinterTypes.Solo, "Pat's Printer", "copy room", new IPAddress(new byte[] { 127, 0, 0, 1 }), imgSoloOOMLarge, imgSoloNoStatusLarge, imgSoloOOMSmall,
                "Out of Material", "Buckle", 92, new TimeSpan(0, 30, 0), false,
                new BitmapImage(new Uri(@"..\Images\Parts-64\Buckle.png", UriKind.Relative)), 18, 0, oomWarnUri));

            statusList.Add(new PrinterStatusItem(PrinterTypes.Solo, "Spare Printer", "copy room", new IPAddress(new byte[] { 127, 0, 0, 1 }), imgSoloIdleLarge, imgSoloNoStatusLarge, imgSoloIdleSmall,
                "Idle", "", 0, noTime, false,
                null, 12, 43, oomWarnUri));

            // The only entry built with true for the flag after the time value.
            statusList.Add(new PrinterStatusItem(PrinterTypes.Solo, "Kim's Printer", "copy room", new IPAddress(new byte[] { 127, 0, 0, 1 }), imgSoloPrintingLarge, imgSoloNoStatusLarge, imgSoloPrintingSmall,
                "Printing", "Abacus", 28, new TimeSpan(18, 22, 0), true,
                new BitmapImage(new Uri(@"..\Images\Parts-64\Abacus.png", UriKind.Relative)), 45, 3, oomWarnUri));

            // The offline entry passes 0 for both numbers before the last argument.
            statusList.Add(new PrinterStatusItem(PrinterTypes.Solo, "Main Site #1", "copy room", new IPAddress(new byte[] { 127, 0, 0, 1 }), imgSoloOfflineLarge, imgSoloNoStatusLarge, imgSoloOfflineSmall,
                "Offline", "", 0, noTime, false,
                null, 0, 0, oomWarnUri));

            statusList.Add(new PrinterStatusItem(PrinterTypes.Solo, "Mktg Dept Printer", "copy room", new IPAddress(new byte[] { 127, 0, 0, 1 }), imgSoloPartDoneLarge, imgSoloNoStatusLarge, imgSoloPartDoneSmall,
                "Part Done", "Pack_Buckle", 100, noTime, false,
                new BitmapImage(new Uri(@"..\Images\Parts-64\Pack_Buckle.png", UriKind.Relative)), 13, 21, oomWarnUri));

            statusList.Add(new PrinterStatusItem(PrinterTypes.Solo, "Lee's Printer", "copy room", new IPAddress(new byte[] { 127, 0, 0, 1 }), imgSoloErrorLarge, imgSoloNoStatusLarge, imgSoloErrorSmall,
                "Error", "", 0, noTime, false,
                null, 10, 41, oomWarnUri));

            // Keeps a part name and the value 5 but passes noTime and a null thumbnail.
            statusList.Add(new PrinterStatusItem(PrinterTypes.Solo, "Dana's Printer", "copy room", new IPAddress(new byte[] { 127, 0, 0, 1 }), imgSoloPartCanceledLarge, imgSoloNoStatusLarge, imgSoloPartCanceledSmall,
                "Part Canceled", "Sharp Bowl", 5, noTime, false,
                null, 82, 69, oomWarnUri));
        }

        public event NextStatusEventHandler NextStatus;

        /// <summary>
        /// Returns false with an empty error string for any address, and nothing is added to the
        /// list.
        /// </summary>
        public bool AddPrinter(IPAddress newIPAddress, out string errorString)
        {
            errorString = "";
            return false;
        }

        public ObservableCollection<PrinterStatusItem> GetPrinterStatus()
        {
            return statusList;
        }

        /// <summary>
        /// Never assigned in this class; only this class or a subclass can set it.
        /// </summary>
        public ModelServerTypes.ModelerSetupCollection PrinterList { get; protected set; }

        public void RemovePrinter(PrinterStatusItem psi)
        {
        }

        public void Shutdown()
        {
        }

        public UnitSystems UnitSystem
        {
            get { return unitSystem; }
            set
            {
                // Skips the loop when the value is unchanged, so setting the same system twice
                // updates the items only once.
                if (value != unitSystem)
                {
                    unitSystem = value;

                    foreach (PrinterStatusItem psi in statusList)
                    {
                        psi.UnitSystem = value;
                    }
                }
            }
        }
    }
}
