using System.Collections.Generic;
using E10.Core.Tester.StatsMenu;
using UnityEngine;
using UnityEngine.Networking;
using System;

[Serializable]
public class CSVBundle : FileBundle
{
    /// <summary>
    /// Passed to the CSV reader together with keysAreRows to choose where parsing starts and
    /// whether keys come from rows or columns.
    /// </summary>
    public int startIndexCSV;
    public bool keysAreRows;
}

/// <summary>
///   <para>
/// This file downloader class is for CSV with Dictionary, extended for all cases that's required a csv FileDownload.
/// will return the CSV as a Dictionary with key values as defined in CSVBunble.
/// </para>
/// </summary>
public class CSVDownloader : FileDownloader<Dictionary<string, string[]>, CSVBundle>
{


    public override string FileExtension { get => "csv"; set { } }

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
        // Returns null when no default file is assigned, so callers must handle a null table.
        Dictionary<string, string[]> csvFile = CSVReader.SplitCsvDictionary(bundle.defaultFile.text, bundle.startIndexCSV, bundle.keysAreRows);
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
        Dictionary<string, string[]> csvFile = CSVReader.SplitCsvDictionary(_fileData.text, fileBundles[_index].startIndexCSV, fileBundles[_index].keysAreRows);

        // Only files that were downloaded or loaded from disk are cached here; default files are
        // not.
        cachedVersion[_index] = csvFile;

        return csvFile;
    }
}
