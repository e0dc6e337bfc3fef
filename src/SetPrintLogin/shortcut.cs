/*
 * Uses the Windows Script Host shell object to write a .lnk into the current user's Send To
 * folder. The shortcut targets pdfwriter.exe in root, passes the argument string, and takes its
 * icon from root's icons subfolder. Every error is swallowed, so the caller can't tell whether the
 * shortcut was written.
 */
using System;
using System.IO;

namespace TSAddinInCSServer
{
    class shortcut
    {
        /*
         * root = Path 
         * shname = shortcut name
         * argument = mail or send
         * iconname = send.ico or mail.Ico
         */
        private IWshRuntimeLibrary.WshShellClass WshShell;
        
        public void create(string root,string shname, string argument, string iconname)
        {
            try
            {

                string SendToPath = Environment.GetFolderPath(Environment.SpecialFolder.SendTo);

                // Saving over an existing shortcut of the same name replaces it; for example,
                // shname "Mail" writes SendTo\Mail.lnk.
                WshShell = new IWshRuntimeLibrary.WshShellClass();

	            IWshRuntimeLibrary.IWshShortcut MyShortcut;

                //Create the shortcut  
                MyShortcut = (IWshRuntimeLibrary.IWshShortcut)WshShell.CreateShortcut(
                    SendToPath + @"\" + shname + ".lnk");

                // Set the properties of shortcut     
                MyShortcut.TargetPath = (root + @"\pdfwriter.exe");
                MyShortcut.Description = shname;
                MyShortcut.Arguments = argument;
                MyShortcut.IconLocation = root + @"\icons\" + iconname;
                MyShortcut.Save(); 
            }
            catch (Exception)
            {
            }
            

        }
    }
}
