using System.Collections;
using System.Collections.Generic;
using E10.Core.Tester.StatsMenu;
using UnityEngine;
using UnityEngine.Networking;
using System.IO;
using System;


[Serializable]
public class FileBundle
{
    public string name;
    public string url;
    public TextAsset defaultFile;
    /// <summary>
    /// Serialized per bundle; not read anywhere in the shown download path.
    /// </summary>
    public bool willDownload = true;
}

public class FileData
{
    public string text;
    public byte[] bytes;
}

/// <summary>
///   <para>
/// This file downloader class is a generical class for all specifity case of FileTypes, extended by the defaultFiles for older versions, 
/// will save the desired file in the local memory, will reach the url provided and check if the contents are online or not, 
/// if there's need to use S3 connector, called automatically for the case.
/// you need to provide the fileBundles with at least the defaultFile, since the game is suposed to run, 
/// a default file should be provided in the case of the file doesn't exist online or is not reachable in the actual time.
/// </para>
/// </summary>
public abstract class FileDownloader<T, E> : ServerReacher where E : FileBundle
{
    public List<E> fileBundles;
    
    private int downloaded = 0;

    public UrlCodification codification;

    public bool getDiskFileIfError = false;

    public bool log = true;

    /// <summary>
    /// Token in a bundle URL that is replaced by a sample name to fetch a variant of the file.
    /// </summary>
    public string sampleToReplace = "[X]";

    [SerializeField] protected T[] cachedVersion;

    public abstract string FileExtension { get; set; }

    /// <summary>
    /// Sized once from the bundle count in Awake; bundles added later have no cache slot.
    /// </summary>
    private void Awake()
    {
        cachedVersion = new T[fileBundles.Count];
    }

    /// <summary>
    /// This function starts a process to download all files of the actual list
    /// </summary>
    /// <param name="_fileCallback"></param>
    /// <param name="_sample"></param>
    /// <returns></returns>
    public IEnumerator DownloadAll(Action<T, string> _fileCallback, string _sample = "")
    {
        downloaded = 0;

        if (!pingDone)
        {
            yield return StartCoroutine(CheckConnection());
        }

        for (int i = 0; i < fileBundles.Count; i++)
        {
            if (log)
            {
            }
            StartCoroutine(DownloadSingle(_sample, fileBundles[i], _fileCallback));
        }

        while (downloaded < fileBundles.Count)
        {
            yield return new WaitForSeconds(0.2f);
        }
    }

    /// <summary>
    /// Every path through this method, whether success, failure or offline, increments downloaded
    /// exactly once. DownloadAll depends on that to finish waiting.
    /// </summary>
    private IEnumerator DownloadSingle(string _sample, E _fileBundle, Action<T, string> _fileCallback)
    {
        bool reach = ServerReacher.serverReachable;

        if (reach)
        {
            string url = null;
            if (string.IsNullOrEmpty(_sample))
            {
                url = _fileBundle.url;
            }
            else
            {
                url = SampleURL(_fileBundle, _sample);
            }
            UnityWebRequest downloader = null;
            switch (codification)
            {
                case UrlCodification.NONE:
                    downloader = UnityWebRequest.Get(url);
                    break;
                case UrlCodification.S3:
                    S3Connector.SendAmasonS3Request(url, out downloader);
                    break;
            }
            yield return StartCoroutine(ServerReacher.CheckDownload(downloader, downloadTimeout));

            string path = GetCompleteAndUniquePath(_fileBundle.name);

            // On a 404 for a sampled URL, retries the same bundle with the token removed, falling
            // back to the generic file.
            if (ServerReacher.serverReachable && !string.IsNullOrEmpty(downloader.error) && downloader.error.Contains("404"))
            {
                //check the no sample url
                if (log)
                {
                }

                switch (codification)
                {
                    case UrlCodification.NONE:
                        downloader = UnityWebRequest.Get(SampleURL(_fileBundle, string.Empty));
                        break;
                    case UrlCodification.S3:
                        S3Connector.SendAmasonS3Request(SampleURL(_fileBundle, string.Empty), out downloader);
                        break;
                }

                yield return StartCoroutine(ServerReacher.CheckDownload(downloader, downloadTimeout));
            }

            // Only a successful response overwrites the local copy, so a failed download keeps the
            // last good file on disk.
            if (ServerReacher.serverReachable && string.IsNullOrEmpty(downloader.error))
            {
                //save a brand new one in the disk
                if (path.Contains(".bytes"))
                {
                    File.WriteAllBytes(path, downloader.downloadHandler.data);
                }
                else
                {
                    File.WriteAllText(path, downloader.downloadHandler.text);
                }

                if (_fileCallback != null)
                {
                    FileData fileData = new FileData();
                    fileData.text = downloader.downloadHandler.text;
                    fileData.bytes = downloader.downloadHandler.data;
                    // The bundle index is looked up by reference so the subclass parses with that
                    // bundle's settings and caches into the right slot.
                    _fileCallback(CallbackProcessing(fileData, fileBundles.IndexOf(_fileBundle)), _fileBundle.name);
                }

                if (log)
                {
                }

            }
            else
            {
                //error getting download
                string error = "No Connection";
                if (ServerReacher.serverReachable)
                {
                    error = downloader.error;
                }

                if (log)
                {
                }

                if (getDiskFileIfError)
                {
                    LoadFromFilesystem(_fileBundle, _fileCallback);
                }
                else
                {
                    // Without disk fallback, the callback gets the type's default value and a null
                    // name to signal failure.
                    _fileCallback?.Invoke(default, null);
                }
            }
        }
        else
        {
            if (log)
            {
            }
            if (getDiskFileIfError)
            {
                LoadFromFilesystem(_fileBundle, _fileCallback);
            }
            else
            {
                _fileCallback?.Invoke(default, null);
            }
        }
        downloaded += 1;
    }

    /// <summary>
    /// Does nothing when the index is out of range; the callback is not invoked in that case.
    /// </summary>
    public IEnumerator DownloadSingle(int _index, Action<T, string> _fileCallback = null, string _sample = "")
    {
        if (!pingDone)
        {
            yield return StartCoroutine(CheckConnection());
        }

        if (_index < fileBundles.Count)
        {
            yield return StartCoroutine(DownloadSingle(_sample, fileBundles[_index], _fileCallback));
        }
    }

    /// <summary>
    /// Falls back in this order: the saved copy on disk, then the bundle's default file. If neither
    /// exists, the callback is never called.
    /// </summary>
    public void LoadFromFilesystem(E _fileBundle, Action<T, string> _fileCallback)
    {
        string path = GetCompleteAndUniquePath(_fileBundle.name);

        if (File.Exists(path))
        {
            FileData fileData = new FileData();
            fileData.text = File.ReadAllText(path);
            fileData.bytes = File.ReadAllBytes(path);

            if (_fileCallback != null)
            {
                _fileCallback(CallbackProcessing(fileData, fileBundles.IndexOf(_fileBundle)), _fileBundle.name);
            }

            if (log)
            {
            }
        }
        else
        {
            if (log)
            {
            }
            if (_fileBundle.defaultFile != null && _fileCallback != null)
            {
                _fileCallback(GetDefaultFile(fileBundles.IndexOf(_fileBundle)), _fileBundle.name);
            }
        }
    }


    public void DownloadOneAllSamples(int _index, string[] _samples, Action<T, string>[] _fileCallbacks)
    {
        if (_samples.Length != _fileCallbacks.Length)
        {
        }

        // Only as many pairs as the shorter array holds are started; extra samples or callbacks
        // are ignored.
        for (int i = 0; i < _samples.Length && i < _fileCallbacks.Length; i++)
        {
            StartCoroutine(DownloadSingle(_samples[i], fileBundles[_index], _fileCallbacks[i]));
        }
    }

    /// <summary>
    /// With the default token "[X]" and sample "es", "tables/[X]/a.csv" becomes "tables/es/a.csv";
    /// an empty sample removes the token.
    /// </summary>
    public string SampleURL(E _fileBundle, string _sample)
    {
        string stringToReplace = sampleToReplace;
        string newString = _sample;
        if (!string.IsNullOrEmpty(stringToReplace))
        {
            return _fileBundle.url.Replace(stringToReplace, newString);
        }
        return _fileBundle.url;
    }

    /// <summary>
    /// The array must have at least as many rows as there are bundles. Column 0 is a bundle name
    /// and column 1 is its new URL; names that match no bundle are skipped.
    /// </summary>
    public void UpdateURLs(string[,] _newURLs)
    {
        for (int i = 0; i < fileBundles.Count; i++)
        {
            int index = this.indexOfName(_newURLs[i, 0]);
            if (index != -1)
            {
                fileBundles[index].url = _newURLs[i, 1];
            }
        }
    }

    /// <summary>
    /// This function return the file if downloaded before and stored on the memory, returning the key value dictionary.
    /// </summary>
    /// <param name="_index"></param>
    /// <returns></returns>
    public T GetCachedFile(int _index = 0)
    {
        // Returns the default value until the bundle at that index has been processed.
        return cachedVersion[_index];
    }


    /// <summary>
    /// This function return the index of the fileBundle with the name specific
    /// </summary>
    /// <param name="_name"></param>
    /// <returns></returns>
    public int indexOfName(string _name)
    {
        foreach (E bundle in fileBundles)
        {
            if (bundle.name == _name)
            {
                return fileBundles.IndexOf(bundle);
            }
        }
        return -1;
    }

    /// <summary>
    /// This function returns the path where is stored the file
    /// </summary>
    /// <param name="_fileName"></param>
    /// <returns></returns>
    protected string GetCompleteAndUniquePath(string _fileName)
    {
        string completePath = string.Empty;
        string tgtDwnloadDir = string.Empty;

        tgtDwnloadDir = string.Format("{0}{1}", Application.persistentDataPath, "/CSV");

        completePath = string.Format("{0}{1}.{2}", tgtDwnloadDir, _fileName, FileExtension);

        if (!Directory.Exists(tgtDwnloadDir))
        {
            Directory.CreateDirectory(tgtDwnloadDir);
        }

        return completePath;
    }

    public abstract T GetDefaultFile(int _index);

    public abstract T CallbackProcessing(FileData _fileData, int _index);
}
