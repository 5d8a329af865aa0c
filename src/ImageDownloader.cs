using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;


/// <summary>
///   <para>
/// This File class is to download an image off from the server amazon.
/// </para>
/// </summary>
public class ImageDownloader : ServerReacher
{
    private Texture2D sharedImageSlot;

    /// <summary>
    /// Holds at most one callback per image name. A newer request for the same image replaces the
    /// older callback, so only the latest caller is notified.
    /// </summary>
    private Dictionary<string, Action<Texture2D>> pendingCallbacks = new Dictionary<string, Action<Texture2D>> ();

    private string lastSharedPath = string.Empty;

    public static ImageDownloader Instance { get; private set; }

    public void Awake ()
    {

        Instance = this;
    }

    /// <summary>
    /// Destroys the shared texture explicitly, since Unity textures aren't freed by garbage
    /// collection.
    /// </summary>
    public void OnDestroy()
    {
        if (Instance != null && Instance.sharedImageSlot != null)
        {
            // Destroy the current shared image slot conent, if any
            Destroy(Instance.sharedImageSlot);
            Instance.sharedImageSlot = null;
        }
        Instance = null;
    }
    #region Methods

    /// <summary>
    /// Gets the image from local storage, or downloads it if missing.
    /// </summary>
    /// <param name="imageUrl">Image URL.</param>
    /// <param name="_completed">Completed.</param>
    /// <param name="_useSharedSlot"></param>
    public void GetImage (string imageUrl, Action<Texture2D> _completed, bool _useSharedSlot = true)
    {
        // Get image name for path.
        string imageName = Path.GetFileName (imageUrl);

        string imagePath = GeneratePath (imageName);
        if (AlreadyExist (imagePath))
        {
            // Load local image.
            Texture2D alreadySavedTexture = LoadImageFromLocal (imagePath, _useSharedSlot);

            if (_completed != null)
            {
                // Send download image.
                _completed.Invoke (alreadySavedTexture);

            }
        }
        else
        {
            // Remove in case it exists, otherwise this operation would fail.
            if (!pendingCallbacks.ContainsKey (imageName))
            {
                pendingCallbacks.Add (imageName, _completed); 
                StartCoroutine (DownloadImage (imageUrl, imageName, _useSharedSlot));
            }
            else
            {
                StopCoroutine ("DownloadImage");
                pendingCallbacks.Remove (imageName);
                // Change image request.
                pendingCallbacks.Add (imageName, _completed);

                StartCoroutine (DownloadImage (imageUrl, imageName, _useSharedSlot));
            }

        }

    }

    /// <summary>
    /// Determines whether this instance already exist the specified _path.
    /// </summary>
    /// <returns><c>true</c> if this instance already exist the specified _path; otherwise, <c>false</c>.</returns>
    /// <param name="_path">Path.</param>
    private bool AlreadyExist (string _path)
    {
        return File.Exists (_path);
    }

    /// <summary>
    /// Downloads the image and saves it locally.
    /// </summary>
    /// <returns>The image.</returns>
    /// <param name="_serverDirUrl">Download server URL.</param>
    /// <param name="_imageName">Image name.</param>
    /// <param name="_useSharedSlot">Determine whether to use the shared slot or not when instantiating the texture</param>
    private IEnumerator DownloadImage (string _serverDirUrl, string _imageName, bool _useSharedSlot)
    {
        // The image URL is treated as an object key under the bucket base URL.
        UnityWebRequest www = null;
        S3Connector.SendAmasonS3Request(_serverDirUrl, out www);
        yield return StartCoroutine (CheckDownload (www, downloadTimeout));

        if (www != null)
        {
            if (www.isDone)
            {
                // A failed download leaves its callback pending, so it is never invoked until a
                // later request for the same name replaces it.
                if (www.error == null)
                {
                    string imagePath = GeneratePath (_imageName);

                    // Save image.
                    FileStream imageStream = new FileStream (imagePath, FileMode.Create);
                    imageStream.Write (www.downloadHandler.data, 0, www.downloadHandler.data.Length);
                    imageStream.Close ();

                    // Send image texture.
                    Action<Texture2D> sender;
                    pendingCallbacks.TryGetValue (_imageName, out sender);

                    if (sender != null)
                    {
                        pendingCallbacks.Remove (_imageName);
                        string path = GeneratePath (_imageName);
                        sender.Invoke (LoadImageFromLocal (path, _useSharedSlot));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Generates the path.
    /// </summary>
    /// <returns>The path.</returns>
    /// <param name="_imageName">Image name.</param>
    private string GeneratePath (string _imageName)
    {
        return string.Format ("{0}{1}{2}", Application.persistentDataPath, "/", _imageName);
    }



    /// <summary>
    /// Loads the image from local.
    /// </summary>
    /// <param name="_path">Path.</param>
    public Texture2D LoadImageFromLocal (string _path, bool _useSharedSlot)
    {
        // lastSharedPath is compared here to skip reloading, but it is never updated, so this
        // check matches only while it holds the empty string.
        Texture2D tex = !_useSharedSlot ? null : sharedImageSlot;

        // Avoid recalculating when filling the shared slot with a shared resource
        if (_useSharedSlot && lastSharedPath == _path)
            return sharedImageSlot;

        if (File.Exists (_path))
        {
            var bytes = File.ReadAllBytes (_path);

            if (tex == null)
            {
                // The 2x2 size is a placeholder; LoadImage resizes the texture to the decoded
                // image.
                tex = new Texture2D (2, 2, TextureFormat.RGBA32, false);

                if (_useSharedSlot)
                {
                    sharedImageSlot = tex;
                    tex.name = "Shared <ImageDownloader>";
                }
                else
                {
                    tex.name = "Non-Shared <ImageDownloader>";
                }
            }

            tex.LoadImage (bytes);

        }

        // Returns null if the file is missing and no shared texture exists yet.
        return tex;
    }



    /// <summary>
    /// Deletes the image from local storage.
    /// </summary>
    /// <param name="_imageName">Image name.</param>
    public void DeleteImageFromLocal(string _imageName)
    {
        File.Delete (GeneratePath (Path.GetFileName (_imageName)));
    }

    #endregion
}
