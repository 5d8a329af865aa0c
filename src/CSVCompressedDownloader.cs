using System.Collections.Generic;
using E10.Core.Tester.StatsMenu;
using UnityEngine;
using UnityEngine.Networking;
using System.IO;
using System.Text;
using System;

/// <summary>
///   <para>
/// This file downloader class is for CSV with Dictionary, extended for all cases that's required a csv FileDownload.
/// will return the CSV as a Dictionary with key values as defined in CSVBunble.
/// </para>
/// </summary>
public class CSVCompressedDownloader : FileDownloader<Dictionary<string, string[]>, CSVBundle>
{


    /// <summary>
    /// The "bytes" extension makes the base downloader write the response as raw bytes instead of
    /// text, which keeps compressed payloads intact.
    /// </summary>
    public override string FileExtension { get => "bytes"; set { } }

    /// <summary>
    /// This function return the file name without the extension.
    /// </summary>
    /// <param name="_index"></param>
    /// <returns></returns>
    public string GetFileName(int _index)
    {
        return fileBundles[_index].name;
    }

    /// <summary>
    /// This function returns the defaultFile csv file as a Dictionary
    /// </summary>
    /// <param name="_index"></param>
    /// <returns></returns>
    public override Dictionary<string, string[]> GetDefaultFile(int _index)
    {
        CSVBundle bundle = fileBundles[_index];
        if (bundle.defaultFile == null)
        {
            return null;
        }
        // Default files may be stored either compressed or as plain CSV; if decompression yields
        // nothing, the asset's text is used.
        string uncompressed = TryToUncompressBytes(bundle.defaultFile.bytes);
        if (uncompressed == null)
        {
            uncompressed = bundle.defaultFile.text;
        }
        Dictionary<string, string[]> csvFile = CSVReader.SplitCsvDictionary(uncompressed, bundle.startIndexCSV, bundle.keysAreRows);
        return csvFile;
    }

    /// <summary>
    /// This function returns the csv file from filesystem as a Dictionary if the file have been downloaded before
    /// </summary>
    /// <param name="_fileData"></param>
    /// <param name="_index"></param>
    /// <returns></returns>
    public override Dictionary<string, string[]> CallbackProcessing(FileData _fileData, int _index)
    {
        string uncompressed = TryToUncompressBytes(_fileData.bytes);
        if (uncompressed == null)
        {
            uncompressed = _fileData.text;
        }
        Dictionary<string, string[]> csvFile = CSVReader.SplitCsvDictionary(uncompressed, fileBundles[_index].startIndexCSV, fileBundles[_index].keysAreRows);

        // Parsed tables are cached by bundle index so GetCachedFile can return them without
        // rereading.
        cachedVersion[_index] = csvFile;

        return csvFile;
    }

    /// <summary>
    /// Expects a 4-byte little-endian length followed by that many LZ4-compressed bytes. If the
    /// read or decompression throws, the whole input is decoded as UTF-8 text instead, so
    /// uncompressed files still load.
    /// </summary>
    public string TryToUncompressBytes(byte[] bytes)
    {
        byte[] initialByteArr = null;
        try
        {
            using (MemoryStream ms = new MemoryStream(bytes))
            {
                using (BinaryReader reader = new BinaryReader(ms))
                {
                    var initialLength = reader.ReadInt32();
                    initialByteArr = reader.ReadBytes(initialLength);
                }
            }
        }
        catch (Exception) { }
        string data = null;
        byte[] decompressed = null;
        try
        {
            decompressed = DataCompressor.LZ4Decompress(initialByteArr);
        }
        catch (Exception)
        {
            data = System.Text.Encoding.UTF8.GetString(bytes);
        }
        if (decompressed != null)
        {
            data = System.Text.Encoding.UTF8.GetString(decompressed);
        }
        return data;
    }
}
