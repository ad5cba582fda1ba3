using System;
using System.IO;
using System.Net;
using System.Threading;
using UnityEngine;

/// <summary>
/// Fetches one resource file at a time from the resource server into the data folder, in the
/// background. The file appears under its name only once it is whole.
/// </summary>
public static class DownloadManager
{
    private static volatile bool isActive;
    private static long receivedBytes;

    public static void DownloadFile(string name)
    {
        string url = LocalDataService.GetFileURL(name);
        string path = LocalDataService.GetFilePath(name);
        isActive = true;
        Interlocked.Exchange(ref receivedBytes, 0);
        new Thread(() =>
        {
            try
            {
                using (var response = WebRequest.Create(url).GetResponse())
                using (var input = response.GetResponseStream())
                using (var output = File.Create(path + ".part"))
                {
                    var buffer = new byte[8192];
                    int count;
                    while ((count = input.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        output.Write(buffer, 0, count);
                        Interlocked.Add(ref receivedBytes, count);
                    }
                }
                File.Delete(path);
                File.Move(path + ".part", path);
            }
            catch (Exception ex)
            {
                Debug.Log("Download failed: " + url + " " + ex.Message);
            }
            finally
            {
                isActive = false;
            }
        }) { IsBackground = true }.Start();
    }

    /// <summary>
    /// True while a download runs; bytes is how much of it has come so far.
    /// </summary>
    public static bool GetActiveDownload(out long bytes)
    {
        bytes = Interlocked.Read(ref receivedBytes);
        return isActive;
    }
}
