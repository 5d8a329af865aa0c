/*
 * Keeps up to 20 thumbnails in numbered slots, each stored as a PNG under the persistent data
 * folder and optionally held as a Texture2D in memory. CacheThumbnailInSlot copies a
 * RenderTexture's pixels, writes the PNG, marks the slot occupied and keeps the texture.
 * GetCachedThumbnail returns the in-memory copy or reloads it from disk. The two slot arrays share
 * indices. Scene changes destroy the in-memory textures but keep files and flags, so later lookups
 * reload from disk. Caching turns off on low disk space or for spectators.
 */
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Bravo;
 
 
public class ThumbnailsCache : MonoBehaviour
{
    /// <summary>
    /// Fixes the length of both slot arrays, so valid indices are 0 to 19.
    /// </summary>
    private const int    AVAILABLE_SLOTS    = 20;

    private const string IMAGE_EXTENSION    = ".png";
    private const string THUMBNAILS_PATH    = "Thumbnails";
    private const TextureFormat TEXTURE_FORMAT = TextureFormat.ARGB32;

    /// <summary>
    /// Awake turns caching off when free space is at or below this many bytes.
    /// </summary>
    private const ulong MIN_DISK_SPACE      = 100000000; // 100 mb = 100000000 bytes base 2 system = 95,367431640625
 
    [SerializeField] private bool showLogs = false;
    
    /// <summary>
    /// Built on first use by GetImageDirectoryPath and reused afterwards.
    /// </summary>
    private string cachedRootPath = null;

    private bool cacheSystemEnabled =false;

    /// <summary>
    /// Only FreeSlotRemoveFromDiskAndFreeMemory clears a flag. Flags start all false each run even
    /// if PNG files already exist, and GetCachedThumbnail reads files regardless of them.
    /// </summary>
    private bool[] occupiedSlots = new bool[AVAILABLE_SLOTS];

    /// <summary>
    /// A null entry means the next lookup for that slot must read the file from disk.
    /// </summary>
    private Texture2D[] loadedThumbnails = new Texture2D[AVAILABLE_SLOTS];
 
    //--------------------------------------------------------------
    // FUNCTIONS
    //--------------------------------------------------------------
    #region Functions

    public bool CacheSystemEnabled
    {
        get
        {
            // Combines the stored flag with the spectator state, so the getter can return false
            // right after the setter stored true.
            return cacheSystemEnabled && !GameFSM.Instance.isSpectator;
        }

        set
        {
            cacheSystemEnabled = value;
        }
    }

    private void Awake()
    {
        // Directory for thumbnails
        string path = GetImageDirectoryPath();
        // The folder must exist before CacheThumbnailInSlot writes files into it.
        if (!Directory.Exists(path)) Directory.CreateDirectory(path);

        // Paired with the unsubscribe in OnDestroy so a destroyed cache is not called on later
        // scene changes.
        SceneManager.activeSceneChanged += SceneManager_activeSceneChanged;

        ulong space = PlatformUtilsManager.GetFileSystemFreeSpace();
        
        if (space <= MIN_DISK_SPACE)
        {
            CacheSystemEnabled = false;
        }
        else
        {
            CacheSystemEnabled = true;
        }

    }

    private void OnDestroy()
    {
        SceneManager.activeSceneChanged -= SceneManager_activeSceneChanged;
    }
 
    public bool GetCachedThumbnail(int _slotIndex, int _width, int _height, out Texture _cachedThumbnailTexture)
    {
        bool thumbnailGetted = false;
        _cachedThumbnailTexture = null;
       
        // The range check comes before the enabled check; either failure returns false with a null
        // texture.
        if (ErrorIndexOutOfRange(_slotIndex)) return false;
        if(!CacheSystemEnabled) return false;
       
        bool log = false;

        // The memory path ignores _width and _height and returns the stored texture as it is.
        if (IsTextureInMemory(_slotIndex)) // take from always allocated thumbnail memory
        {
            
            log = true;
            thumbnailGetted = true;
            _cachedThumbnailTexture = GetTextureFromMemory(_slotIndex);
        }
        else // allocate memory from disk or if doesn't exist
        {
            // After take the slot that we are going to use, check if it have an equivalent in memory

            string thumbnailLocationPath = GetImageLocationPath(_slotIndex);
            if (File.Exists(thumbnailLocationPath)) // Thumbnail already on disk,recover it
            {
                byte[] fileData = File.ReadAllBytes(thumbnailLocationPath);

                // The width and height only size the initial texture; LoadImage resizes it to the
                // PNG's own dimensions.
                Texture2D loadedThumbnail = new Texture2D(_width, _height);
                loadedThumbnail.name = "Loaded ThumbnailsCache_" + _slotIndex;
                loadedThumbnail.LoadImage(fileData);

                _cachedThumbnailTexture = loadedThumbnail;
                // Keeps the loaded texture so later calls take the memory path; the slot's
                // occupied flag is not touched here.
                loadedThumbnails[_slotIndex] = loadedThumbnail;

                thumbnailGetted = true;
            }
        }

        if (thumbnailGetted && showLogs)
        {
            log = true;
        }

        return thumbnailGetted;
    }

    public bool CacheThumbnailInFreeSlot(Texture _thumbnailTexture, out int _slotIndex)
    {
        int freeSlot = 0;
        // When caching is off, GetFreeSlot already returns false and -1, and that -1 is passed out
        // before the enabled check.
        bool success = GetFreeSlot(out freeSlot);
        _slotIndex = freeSlot;

        if (!CacheSystemEnabled) return false;
        if (success)
        {
            CacheThumbnailInSlot(_thumbnailTexture, _slotIndex);
        }

        return success;
    }

    public void CacheThumbnailInSlot(Texture _thumbnailTexture, int _slotIndex)
    {
        if (!CacheSystemEnabled) return;
        if(ErrorIndexOutOfRange(_slotIndex)) return;

        // Set current source
        RenderTexture.active = (RenderTexture)_thumbnailTexture;
        
        Texture2D texture2D = null;
        
        // Reuses the slot's existing texture if there is one, so its size and format stay as they
        // were.
        if (loadedThumbnails[_slotIndex] == null)
        {
            // Create new Thumb if doesn't exist
            texture2D = new Texture2D(_thumbnailTexture.width, _thumbnailTexture.height, TEXTURE_FORMAT, false);
        }
        else
        {
            texture2D = loadedThumbnails[_slotIndex];
        }
        
        // Name texture with its index reference
        texture2D.name = "New ThumbnailsCache_" + _slotIndex;

        // Copy the contents of the currently active render target to the Texture2D
        Rect finalTexSize = new Rect(Vector2.zero, new Vector2(_thumbnailTexture.width, _thumbnailTexture.height));
        // Copies from the active render target into the texture at offset 0,0; Apply then uploads
        // the pixels so the texture can be drawn.
        texture2D.ReadPixels(finalTexSize, 0, 0, false);
        texture2D.Apply();

        // Remove active texture from renderTexture
        RenderTexture.active = null;
        
        // Get the thumbnail as a byte array of the file type passed (png).
        byte[] bytes = texture2D.EncodeToPNG();
        
        // Get target path
        string thumbnailLocationPath = GetImageLocationPath(_slotIndex);
        
        // Write the file to disk.
        File.WriteAllBytes(thumbnailLocationPath, bytes);
        
        // Additional Garbage Collector if we need...
        bytes = null;

        if (showLogs)
        {
        }

        // The slot is marked occupied only after the file has been written.
        ReserveSlot(_slotIndex);
        loadedThumbnails[_slotIndex] = texture2D;
    }

    public void ReserveSlot(int _slotIndex)
    {
        if (ErrorIndexOutOfRange(_slotIndex)) return;

        occupiedSlots[_slotIndex] = true;
    }

    public bool GetFreeSlot(out int _freeSlotIndex)
    {
        _freeSlotIndex = -1;

        if (!CacheSystemEnabled) return false;

        // First fit: the lowest unoccupied index wins, so with slots 0 and 1 occupied and 2 free
        // it yields 2.
        for (int i = 0; i < occupiedSlots.Length; i++)
        {
            if (!occupiedSlots[i])
            {
                _freeSlotIndex = i;
                break;
            }
        }

        bool success = true;
        if (_freeSlotIndex == -1)
        {
            success = false;
        }

        return success;
    }

    private void SceneManager_activeSceneChanged(Scene _oldScene, Scene _newScene)
    {
        bool cleaned = false;

        // Destroys every loaded texture and clears its entry; files on disk and occupied flags
        // stay.
        for (int i = 0; i < loadedThumbnails.Length; i++)
        {
            var thumbnail = loadedThumbnails[i];
            if (thumbnail != null)
            {
                string name = thumbnail.name;
                Destroy(thumbnail);
                loadedThumbnails[i] = null;
                cleaned = true;
            }
        }

        if (cleaned)
        {
        }
    }

    /// <summary>
    /// Remove thumbnail from disk storage and also from its pointer variable on memory (if exists)
    /// </summary>
    public void FreeSlotRemoveFromDiskAndFreeMemory(int _slotIndex)
    {
        // A -1 from a failed GetFreeSlot returns here quietly.
        if (_slotIndex < 0)
        {
            return;
        }

        if (ErrorIndexOutOfRange(_slotIndex)) return;

        // Deletes the file, clears the flag, then destroys the texture; File.Delete does not throw
        // when the file is already absent.
        RemoveThumbnailfromDisk(_slotIndex);
        occupiedSlots[_slotIndex] = false;
        FreeThumbnailMemory(_slotIndex);
    }

    public void CleanAllSlots()
    {
        // Visits all 20 slots whether or not they are marked occupied.
        for (int i = 0; i < occupiedSlots.Length; i++)
        {
            FreeSlotRemoveFromDiskAndFreeMemory(i);
        }
    }


    private void RemoveThumbnailfromDisk(int _slotIndex)
    {
        if (ErrorIndexOutOfRange(_slotIndex)) return;

        string thumbnailLocationPath = GetImageLocationPath(_slotIndex);
        File.Delete(thumbnailLocationPath);
    }

    public void FreeThumbnailMemory(int _slotIndex)
    {
        if (ErrorIndexOutOfRange(_slotIndex)) return;

        if (loadedThumbnails[_slotIndex] != null)
        {
            if (showLogs)
            {
            }

            Destroy(loadedThumbnails[_slotIndex]);
            loadedThumbnails[_slotIndex] = null;
        }
    }

    #endregion
    
    //--------------------------------------------------------------
    // PRIVATE FUNCTIONS
    //--------------------------------------------------------------
    #region Private
 
    string GetImageDirectoryPath()
    {
        if (string.IsNullOrEmpty(cachedRootPath))
        {
            string persistent = string.Empty;
            
            persistent = string.Format("{0}{1}", Application.persistentDataPath, "/");

            // Yields persistentDataPath followed by /Thumbnails/, always with a trailing slash.
            string thumbnailPath = string.Format("{0}{1}/", persistent, THUMBNAILS_PATH);

            cachedRootPath = thumbnailPath;
        }

        return cachedRootPath;
    }
 
    string GetImageLocationPath(int _thumbnailIndex)
    {
        string imageDirectoryPath = GetImageDirectoryPath();
        // For slot 3 this gives the root folder plus FighterThumbnail_3.png.
        return string.Format("{0}FighterThumbnail" + "_" + _thumbnailIndex + IMAGE_EXTENSION, imageDirectoryPath);
    }

    private bool ErrorIndexOutOfRange(int _slotIndex)
    {
        // True for anything outside 0 to Length-1.
        bool error = _slotIndex >= occupiedSlots.Length || _slotIndex < 0;
        if (error)
        {
        }
        return error;
    }

    private bool IsTextureInMemory(int _slotIndex)
    {
        // Does no range check of its own; callers validate the index first.
        return loadedThumbnails[_slotIndex] != null ? true : false;
    }

    private Texture GetTextureFromMemory(int _slotIndex)
    {
        return loadedThumbnails[_slotIndex];
    }

    #endregion
}
