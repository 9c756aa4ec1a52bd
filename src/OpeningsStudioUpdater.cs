/*
 * Swaps in a new add-on file after waiting for ARCHICAD to exit, keeping the old file as a ".temp"
 * copy and moving it back if the swap throws.
 */
using System;
using System.IO;
using System.Threading;
using System.Diagnostics;
using System.Windows.Forms;

namespace OpeningsStudioUpdater
{
	class OpeningsStudioUpdater
	{
		public static void Main(string[] args)
		{
			// Needs the old then the new add-on path; otherwise it exits silently.
			if(args.Length < 2)
			{
				return;
			}

			string oldAddOnFile = args[0];
			string newAddOnFile = args[1];
			string tempFile = oldAddOnFile + ".temp";

			try
			{
				// The count includes this process, so a count above one means another updater is
				// running.
				if(Process.GetProcessesByName("OpeningsStudioUpdater").Length > 1){
					MessageBox.Show("Multiple instances of the AAOS Archicad Add-on Updater were detected. To complete the update, please make sure all instances of Archicad are closed.");
					return;
				}
				
				Process[] archicadProcess = Process.GetProcessesByName("ARCHICAD");
				// Warns about several ARCHICAD instances only once across polls.
				bool nagAboutMultipleProcesses = true;
				while(archicadProcess.Length > 0)
				{
					if(archicadProcess.Length > 1 && nagAboutMultipleProcesses)
					{
						MessageBox.Show("Multiple instances of Archciad running were detected. Please close them all to complete the update.");
						nagAboutMultipleProcesses = false;
					}
					Thread.Sleep(5000);
					archicadProcess = Process.GetProcessesByName("ARCHICAD");
				}

				if(File.Exists(tempFile))
				{
					// File.Move throws if its target exists, so a leftover temp file is removed
					// first.
					File.Delete(tempFile);
				}
				File.Move(oldAddOnFile, tempFile);
				File.Move(newAddOnFile, oldAddOnFile);
			}
			catch(Exception e)
			{
				Console.WriteLine("Something went wrong updating the addon: " + e.ToString());
				MessageBox.Show("Something went wrong trying to update Openings Studio Archicad Add-on. We have attempted to restore the previous version." + e.ToString());
				// Restores only if the old path is empty, leaving a finished swap untouched.
				if(File.Exists(tempFile) && !File.Exists(oldAddOnFile))
				{
					File.Move(tempFile, oldAddOnFile);
				}
				return;
			}
			MessageBox.Show("Openings Studio Archicad Add-On Update Complete! You may now re-open Archicad.");
		}
	}
}
