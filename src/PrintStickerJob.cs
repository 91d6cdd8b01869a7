/*
 * Starts an external printing executable named by processName from a configured folder, unless a
 * process with that name is already running. The URL-encoded persistent data path is passed as its
 * only command-line argument. When the app already runs as admin the exe starts directly;
 * otherwise it goes through the shell with the runas verb, which asks Windows for elevation. The
 * process started here is killed when the component is disabled or the app quits.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Diagnostics;
using System.Net;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class PrintStickerJob : MonoBehaviour
{
    Process process;
    /// <summary>
    /// Joins each name onto currentDir with "/". Each existence check runs on the path built before
    /// that name is appended, so ("C:", "a", "b") checks "C:" then "C:/a" and returns "C:/a/b".
    /// </summary>
    public string TraverseDirectories(string currentDir, params string[] directories)
    {
        System.Text.StringBuilder str = new System.Text.StringBuilder(currentDir);
        foreach (var d in directories)
        {
            if (!Directory.Exists(str.ToString()))
                Debug.LogError("The " + d + " directory does not exist");
            str.Append("/").Append(d);
        }
        return str.ToString();
    }
    public string processName = "NamePlt";
    /// <summary>
    /// Any process with this name counts as running, not only one started by this component. The
    /// name carries no ".exe".
    /// </summary>
    public bool QueryIfPrintProcessRunning => Process.GetProcessesByName(processName).Length > 0;
    /// <summary>
    /// Returns true only when this call started the process. It returns false if one is already
    /// running, if the target path is null, or if the elevated start throws, as it does when the
    /// user declines the prompt.
    /// </summary>
    public bool LaunchVSIfNotActive()
    {
        if (!QueryIfPrintProcessRunning)
        {
            var appPath = Application.dataPath;
            var targetPath = Constants.stickerPrintExeLocation;
            bool isEditor = Application.isEditor;
            if (targetPath != null)
            {
                if (Util.IsRunningAsAdmin())
                {
                    Debug.Log("Found target " + targetPath);
                    Directory.CreateDirectory(Constants.stickerPrintJobsLocation);
                    Debug.Log("!   " + WebUtility.UrlEncode(Constants.stickerPrintPersistantDataPath));
                    Debug.Log("Going to " + targetPath);
                    process = Process.Start(System.IO.Path.Combine(targetPath, processName + ".exe"), WebUtility.UrlEncode(Constants.stickerPrintPersistantDataPath));
                    return true;
                }
                else
                {
                    // The runas verb only takes effect with UseShellExecute set to true.
                    ProcessStartInfo processInfo = new ProcessStartInfo(System.IO.Path.Combine(targetPath, processName + ".exe"),WebUtility.UrlEncode(Constants.stickerPrintPersistantDataPath))
                    {
                        UseShellExecute = true,
                        Verb = "runas"
                    };
                    try
                    {
                        process = Process.Start(processInfo);
                        return true;
                    }
                    catch (Win32Exception win32Ex)
                    {
                        return false;
                    }
                    catch (Exception ex)
                    {
                        return false;
                    }
                }
            }
        }
        return false;
    }

    private void OnApplicationQuit()
    {
        QueryAndCloseProcess();
    }
    private void OnDisable()
    {
        QueryAndCloseProcess();
    }
    /// <summary>
    /// Kills only the process this component started, and only while it is still running. A process
    /// that was found already running is left alone.
    /// </summary>
    private void QueryAndCloseProcess()
    {
        if (process != null && !process.HasExited)
        {
            process.Kill();
        }
    }
}
