using E10.Core.Tester.StatsMenu;
using UnityEngine;
using UnityEngine.Networking;
using System.IO;

/// <summary>
///   <para>
/// This file downloader class is for Bytes File Downloads, extended for all cases that's required a FileDownload of Bytes files
/// </para>
/// </summary>
public class BytesDownloader : FileDownloader<byte[], FileBundle>
{
    /// <summary>
    /// Downloaded files are stored with a "csv" extension even though their content is treated as
    /// raw bytes.
    /// </summary>
    public override string FileExtension { get => fileExtension; set => fileExtension = value; }

    private string fileExtension = "csv";

    /// <summary>
    /// This function return the byte[] array about the default file bundle
    /// </summary>
    /// <param name="_index"></param>
    /// <returns></returns>
    public override byte[] GetDefaultFile(int _index)
    {
        // Throws if the bundle has no defaultFile assigned.
        return fileBundles[_index].defaultFile.bytes;
    }

    /// <summary>
    /// This function is for get the local file if the download fail
    /// </summary>
    /// <param name="_fileData"></param>
    /// <param name="_index"></param>
    /// <returns></returns>
    public override byte[] CallbackProcessing(FileData _fileData, int _index)
    {
        // Ignores the given file data and rereads the saved copy from disk, so a file must already
        // be saved at the bundle's path.
        return File.ReadAllBytes(GetCompleteAndUniquePath(fileBundles[_index].name));
    }
}
