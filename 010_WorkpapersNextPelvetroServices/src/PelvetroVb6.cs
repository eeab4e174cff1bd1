/*
 * Finds the path of the XPA ledger file, either from the running ledger program through COM or by
 * asking the user with a file dialog. Any failure on the COM path, including a missing
 * registration or a non-Windows platform, falls back to the dialog. The dialog returns null when
 * it is cancelled.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using aPALedger;

namespace Workpapers.Next.PelvetroServices
{

    public static class PelvetroVb6
    {
        public static string GetLedgerFilePath(bool useXpa)
        {
            if (!useXpa)
            {
                return GetLedgerFilePathFromWindow();
            }

            string lbRetVal;
            advLedger aLdg;

            try
            {
                Guid clsid = new Guid("0CD50C5C-A807-4432-A3E1-16AB26A48F13");
                Type type = Type.GetTypeFromCLSID(clsid);

                // COM activation exists only on Windows: elsewhere (Mono) creating the object aborts
                // the runtime rather than throwing, so it is refused here and the picker below runs.
                if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                {
                    throw new PlatformNotSupportedException("COM activation of the ledger program needs Windows.");
                }

                aLdg = (advLedger)Activator.CreateInstance(type);

                lbRetVal = "";
                // Connect takes its argument by reference, but the path is then read from
                // ConnectedDB and not from that argument.
                aLdg.Connect(ref lbRetVal);

                lbRetVal = aLdg.ConnectedDB;
            }
            catch (Exception)
            {
                lbRetVal = GetLedgerFilePathFromWindow();
            }

            return lbRetVal;
        }

        private static string GetLedgerFilePathFromWindow()
        {
            var dlg = new OpenFileDialog
            {
                InitialDirectory = @"c:\",
                DefaultExt = ".xpa",
                Filter =
                    "XPA files (*.xpa)|*.xpa|All files (*.*)|*.*",
                RestoreDirectory = true,
                Multiselect = false
            };

            var result = dlg.ShowDialog();
            // ShowDialog returns a nullable bool, so a dialog that is closed or cancelled (false
            // or null) makes this return null.
            if (result == true)
            {
                return dlg.FileName;
            }

            return null;
        }
    }
}
