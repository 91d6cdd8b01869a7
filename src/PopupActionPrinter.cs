using System;
using System.Diagnostics;
using Microsoft.Win32;
using Debug = UnityEngine.Debug;

public class PopupActionPrinter : PopupAction
{
    public override Tuple<bool, Action> Query(string action)
    {
        if (action == "BPAC")
        {
            // Check whether the label printing SDK is installed
            string keyPath = "Software\\Brother Industries, Ltd.\\b-PAC";
            // Presence of the per-user registry key is taken as proof of installation.
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(keyPath))
            {
                if (key != null)
                {
                    Debug.Log("Registry key " + keyPath + " exists!");
                    return new Tuple<bool, Action>(true, null);
                }
                Debug.Log("Registry key " + keyPath + " does not exist!");
                // The returned action launches msiexec with the installer matching the OS bitness.
                return new Tuple<bool, Action>(false, () =>
                {
                    Debug.Log("Starting install...");
                    Process installer = new Process();
                    string installerPath = Environment.Is64BitOperatingSystem ? Constants.stickerPrintBPAC_64 : Constants.stickerPrintBPAC_32;
                    installer.StartInfo.FileName = "msiexec.exe";
                    installer.StartInfo.Arguments = "/i \"" + installerPath + "\"";
                    installer.Start();
                });
            }
        }
        else
        {
            // Unknown queries count as passed, so they never halt the popup.
            return new Tuple<bool, Action>(true, null);
        }
    }
}
