using System.Collections;
using UnityEngine;
using UnityEngine.Networking;


/// <summary>
///   <para>
/// This File class is to check for internet reachibility, 
/// it's extended to all cases that needs to check file availbility on server,
/// as for example FileDownload, ImageDownloader, VideoDownloader
/// </para>
/// </summary>
public class ServerReacher : MonoBehaviour
{
    // if we could not ping the server, we do not want to make the other connections
    protected bool pingDone = false;

    /// <summary>
    /// Static, so every downloader shares one reachability flag.
    /// </summary>
    protected static bool serverReachable = true;

    public float downloadTimeout = 5.0f;

    /// <summary>
    /// The timeout argument isn't applied to the request; completion is left to the web request
    /// itself.
    /// </summary>
    public static IEnumerator CheckDownload(UnityWebRequest _downloader, float _maxTimeout)
    {
        yield return (_downloader.SendWebRequest());

        if (!_downloader.isNetworkError && _downloader.isHttpError)
        {
        }
    }

    /// <summary>
    /// Sets pingDone to whether the internet is available, so when offline each download call
    /// checks again.
    /// </summary>
    public IEnumerator CheckConnection()
    {
        pingDone = GFFOnlineManager.Instance.InternetAvailable;
        yield return null;
    }
}
