using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

public class VideoDownloader : ServerReacher
{

    /// <summary>
    /// Folder prefix joined to the video name to form the S3 item key.
    /// </summary>
    private static readonly string DOWNLOAD_SERVER_URL = "gladiators-heroes/";

    public void CacheVideo(string _videoName)
    {
        string _videoPath = GeneratePath( _videoName );

        if( !File.Exists( _videoPath ) ) {
            StartCoroutine(DownloadVideo(DOWNLOAD_SERVER_URL, _videoName));
        }
    }

    public string GetVideo(string _video)
    {
        string completePath = string.Empty;

        string _videoPath = GeneratePath( _video );
        if( File.Exists( _videoPath ) ){
            completePath = _videoPath;
            completePath = "file://" + _videoPath;
        }
        else {
            completePath = "None";
        }

        return completePath;
    }


    /// <summary>
    /// Downloads the video and saves it locally.
    /// </summary>
    /// <param name="_video">Server dir URL.</param>
    /// <param name="_videoName">Video name.</param>
    private IEnumerator DownloadVideo(string _video, string _videoName)
    {
        UnityWebRequest www = null;
        S3Connector.SendAmasonS3Request(_video + _videoName, out www);
        yield return StartCoroutine(CheckDownload(www, downloadTimeout));

        if (www != null)
        {
            if (www.isDone)
            {
                // The file is written only when the request has no error, so a failed download
                // leaves nothing on disk and the next CacheVideo call tries again.
                if (www.error == null)
                {
                    string videoPath = GeneratePath(_videoName);

                    // Save video.
                    FileStream imageStream = new FileStream(videoPath, FileMode.Create);
                    imageStream.Write(www.downloadHandler.data, 0, www.downloadHandler.data.Length);
                    imageStream.Close();
                }
            }
        }
    }

    /// <summary>
    /// Generates the path.
    /// </summary>
    /// <returns>The path.</returns>
    /// <param name="_videoName">Video name.</param>
    private string GeneratePath( string _videoName ){
        string completePath = string.Empty;

        completePath = string.Format( "{0}{1}{2}", Application.persistentDataPath, "/", _videoName );

        return completePath;
    }
}
