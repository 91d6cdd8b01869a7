using UnityEngine;

public class PrintStickerWrite : MonoBehaviour
{
    /// <summary>
    /// Number of files in the job folder, or 0 when the folder does not exist.
    /// </summary>
    public int PrintJobCount
    {
        get
        {
            string printJobPath = Constants.stickerPrintJobsLocation;
            if (System.IO.Directory.Exists(printJobPath))
                return System.IO.Directory.GetFiles(printJobPath).Length;

            return 0;
        }
    }
    internal void Set(PrintStickerData p)
    {
        string printJobPath = Constants.stickerPrintJobsLocation;
        System.IO.Directory.CreateDirectory(printJobPath);

        // The name comes from the current file count, moved up past any name already taken: with 3
        // files present, the next one is "JOB_ 3.txt" unless that file already exists.
        int fileCount = System.IO.Directory.GetFiles(printJobPath).Length;
        while (System.IO.File.Exists(printJobPath + "/JOB_ " + fileCount + ".txt"))
            fileCount++;
        using (var printStream = new System.IO.StreamWriter(printJobPath + "/JOB_ " + fileCount + ".txt", false))
        { 
            // Eight lines in a fixed order. Bools are written as "True"/"False", and null strings
            // become empty lines.
            printStream.WriteLine(p.stickerWidth);
            printStream.WriteLine(p.qrCode);
            printStream.WriteLine(p.tagID);
            printStream.WriteLine(p.date);
            printStream.WriteLine(p.showQRCode);
            printStream.WriteLine(p.showEI);
            printStream.WriteLine(p.showIANZ);
            printStream.WriteLine(p.showDateAndTag);
        }
    }
}
