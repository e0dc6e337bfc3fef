/*
 * Run at logon, the program opens the Remote Desktop virtual channel and, if wfapi.dll loads, a
 * second channel. It tests each by writing an empty buffer. When a channel accepts the write, it
 * either adds two Send To shortcuts or removes them, depending on a machine-wide registry flag. It
 * then sets the user's default printer from a per-user registry value twice, 6500 ms apart. Main,
 * CheckConection and checkcitrix share the static handles and the citrixexist flag.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;
using System.IO;
using System.Runtime.InteropServices;
using TSAddinInCSServer;
using System.Threading;


namespace TSPrints
{
    public static class Program
    {
        [DllImport("winspool.drv", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool SetDefaultPrinter(string Name);
        /// <summary>
        /// Replaced on every CheckConection call, so it always holds the most recent open.
        /// </summary>
        private static IntPtr sendhandle = IntPtr.Zero;
        private static IntPtr citrixsendhandle = IntPtr.Zero;
        /// <summary>
        /// Starts true and is cleared when opening the wfapi.dll channel throws; after that,
        /// CheckConection skips that channel.
        /// </summary>
        private static bool citrixexist = true;

        [STAThread]
        static void Main()
        {
            // IntPtr.Zero and -1 select the current server and the current session.
            sendhandle = WtsApi32.WTSVirtualChannelOpen(IntPtr.Zero, -1, "TSsend");
            try
            {
                // If wfapi.dll can't be loaded, the call throws instead of returning a handle, so
                // it is wrapped.
                citrixsendhandle = WtsApi32.WFVirtualChannelOpen(IntPtr.Zero, -1, "TSPrint");
            }
            catch (Exception) { citrixexist = false; }

            // With no working channel, the Send To folder is left unchanged.
            if (CheckConection())
            {
                if (UseFileTransfer())
                {
                    shortcut shcut=new shortcut();
                    shcut.create(Path.GetDirectoryName(Application.ExecutablePath), "TSPrint Mail Recipient", "mail", "mail.ico");
                    shcut.create(Path.GetDirectoryName(Application.ExecutablePath), "TSPrint Locally", "send", "TSPrintserver.ico");
                }
                else
                {
                    string SendToPath = Environment.GetFolderPath(Environment.SpecialFolder.SendTo);
                    try
                    {
                    	// File.Delete ignores a missing file; other errors are swallowed, and an
                    	// error on the first delete skips the second.
                    	File.Delete(SendToPath + @"\TSPrint Locally.lnk");
                    	File.Delete(SendToPath + @"\TSPrint Mail Recipient.lnk");

                    }
                    catch (Exception) { }
                }
            }
            // Each call re-checks the connection and applies the registry value again.
            CheckDefaultPrinter();
            Thread.Sleep(6500);
            CheckDefaultPrinter();

        }

        // Citrix could start after TSPrint
        public static void checkcitrix()
        {
            try
            {
                citrixsendhandle = WtsApi32.WFVirtualChannelOpen(IntPtr.Zero, -1, "TSPrint");
            }
            catch (Exception) { citrixexist = false; }
        }

        //TS is available
        public static bool CheckConection()
        {
            // The zero-length write carries no data and only tests the handle. The Remote Desktop
            // channel is tried first, and the second channel only if that write fails.
            Int32 bytesWritten=0;
            Byte[] databyte = new Byte[0];
            bool result = false;

            sendhandle = WtsApi32.WTSVirtualChannelOpen(IntPtr.Zero, -1, "TSsend");
            if (citrixexist)
            {
                // No catch is needed here because Main has already cleared citrixexist if the
                // library failed to load.
                citrixsendhandle = WtsApi32.WFVirtualChannelOpen(IntPtr.Zero, -1, "TSPrint");
            }
          
            
            result = WtsApi32.WTSVirtualChannelWrite(sendhandle, databyte, databyte.Length, ref bytesWritten);
            if (!result)
            {
                if (citrixexist)
                {
                    
                    result = WtsApi32.WFVirtualChannelWrite(citrixsendhandle, databyte, databyte.Length, ref bytesWritten);
                    if (result)
                    {
                        return true;
                    }
                }
                return false;
            }
            return true;
        }

        public static bool UseFileTransfer()
        {
            RegistryKey aKey;
            // Returns true only when the key exists and FileTransfer reads as the string "1"; a
            // missing value reads as null and gives false.
            aKey = Registry.LocalMachine.OpenSubKey("Software\\QuaroRio\\TSPrint");
            if (aKey == null)
                return false;
            else
                if ((String)aKey.GetValue("FileTransfer") == "1")
                {
                    return true;
                }
                else
                {
                    return false;
                }

        }

        private static void CheckDefaultPrinter()
        {
            // A missing key is created holding the fallback name; a missing value falls back to
            // that name without writing it.
            String defaultprinter = "Null";
            RegistryKey dKey;
            dKey = Registry.CurrentUser.OpenSubKey("Software\\QuaroRio", true);
            if (dKey == null)
            {
                dKey = Registry.CurrentUser.CreateSubKey("Software\\QuaroRio");
                dKey.SetValue("defaultprinter", "TSPrint Default");
                defaultprinter = "TSPrint Default";
            }
            else
            {
                defaultprinter = (String)dKey.GetValue("defaultprinter");
                if (defaultprinter == null)
                {
                    defaultprinter = "TSPrint Default";
                }
            }
            // "None" turns the feature off. Any other name is applied only while a channel
            // answers, and the result of SetDefaultPrinter is ignored.
            if (defaultprinter != "None")
            {
                if (CheckConection())
                {
                    SetDefaultPrinter(defaultprinter);
                }
            }
        }

    }
}
