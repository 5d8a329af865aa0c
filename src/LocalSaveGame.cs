/*
 * Stores one save object per type T under the persistent data path, and caches the last loaded or
 * overwritten copy in a static property. Save writes already-converted bytes as a length-prefixed
 * block to a temporary file, then swaps that file over the real one and moves the old save to a
 * Backup folder. Load reads the main file and falls back to the backup if reading or parsing
 * throws; it returns a new T when neither works. File names combine the given name, the OS user
 * name and an extension chosen by mode.
 */
using UnityEngine;

using Newtonsoft.Json;
using System;
using System.IO;
using GeneraNeuron;

public class LocalSaveGame<T> where T : new()
{
    public static readonly string SAVEGAME_COMPRESSED_EXTENSION = "enc";
    public static readonly string SAVEGAME_PLAIN_EXTENSION = "json";

    public static readonly string DATA_PATH = Application.dataPath;
    public static readonly string PERSISTENT_DATA_PATH= Application.persistentDataPath;
    private static string filePath = string.Empty;

    public static T LoadedSaveGame
    {
        get;
        private set;
    }

    /// <summary>
    /// The bytes are expected from GFFSerializator.SerializedAndConvert. Null data, or a missing
    /// GameFSM instance, writes nothing.
    /// </summary>
    public static void Save(string _fileName, byte[] _data, ConversionMode _writeMode = ConversionMode.CompressedAndEncrypted)
    {
        if (_data == null)
        {
            return;
        }

        // The temporary path gets a GUID suffix, so an interrupted write never touches the real or
        // backup files.
        string completeTmpFilePath = GetCompleteAndUniquePath(_fileName, _writeMode, true, false);
        string completeSaveFilePath = GetCompleteAndUniquePath(_fileName, _writeMode, false, false);
        string completeBackupFilePath = GetCompleteAndUniquePath(_fileName, _writeMode, false, true);

        if (GameFSM.Instance == null)
        {
            return;
        }


        using (var writer = new BinaryWriter(File.Open(completeTmpFilePath, FileMode.Create)))
        {
            // The Int32 length prefix tells the loaders exactly how many bytes to read back.
            writer.Write(_data.Length);
            writer.Write(_data);
        }

        // Try to replace old file with new data
        try
        {
            if (File.Exists(completeTmpFilePath) && File.Exists(completeSaveFilePath))
            {
                // if success move old to backup folder
                File.Replace(completeTmpFilePath, completeSaveFilePath, completeBackupFilePath);
            }
            else if (File.Exists(completeTmpFilePath) && !File.Exists(completeSaveFilePath))
            {
                File.Move(completeTmpFilePath, completeSaveFilePath);
            }
            else if(!File.Exists(completeTmpFilePath))
            {
                // Do nothing, the game will regenerate a completeSaveFilePath
            }   
        }
        catch (Exception)
        {
            // On any failure the temporary file is removed and the existing save stays as it was.
            if (File.Exists(completeTmpFilePath))
            {
                File.Delete(completeTmpFilePath);
            }
        }
    }

	/// <summary>
	/// Returns the cached copy unless told to ignore it. Every mode other than
	/// CompressedAndEncrypted is read as LZ4-compressed, Plain included. A missing main file is not
	/// an error: the directories are created and a fresh T is returned. If the main file throws,
	/// the backup is tried, and if that also throws the fresh T is kept.
	/// </summary>
	public static T Load(string _fileName, ConversionMode fileMode, bool _ignoreAlreadyLoadedSaveGame = false )
	{
		if ((LocalSaveGame<T>.LoadedSaveGame != null) && (!_ignoreAlreadyLoadedSaveGame))
		{
			return LocalSaveGame<T>.LoadedSaveGame;
		}

		T data = new T();

		string completeSaveFilePath = GetCompleteAndUniquePath(_fileName, fileMode, false, false);
        string completeBackupFilePath = GetCompleteAndUniquePath(_fileName, fileMode, false, true);
        FileInfo completeSaveFileInfo = new FileInfo(completeSaveFilePath);
		FileInfo completeBackupFileInfo = new FileInfo(completeBackupFilePath);

		try
		{
			// The Backup directory is created up front so that a later Save can move the old file
			// into it.
			if (!completeBackupFileInfo.Exists && !completeBackupFileInfo.Directory.Exists)
			{              
                Directory.CreateDirectory(completeBackupFileInfo.Directory.ToString());
			}

			if (!completeSaveFileInfo.Exists)
			{
				if (!completeSaveFileInfo.Directory.Exists)
				{
					Directory.CreateDirectory(completeSaveFileInfo.Directory.ToString());
				}
			}
			else
			{
				if (fileMode == ConversionMode.CompressedAndEncrypted)
				{                    
					data = CompressedAndEncryptedLoad(completeSaveFilePath);
				}
				else
				{
					data = CompressedLoad(completeSaveFilePath);
				}
			}
		}
		catch (Exception)
		{
			try
			{
				if (fileMode == ConversionMode.CompressedAndEncrypted)
				{
					data = CompressedAndEncryptedLoad(completeBackupFilePath);
				}
				else
				{
					data = CompressedLoad(completeBackupFilePath);
				}
			}
			catch (Exception)
			{
			}
		}

		// Even a fresh default T is cached, so later calls without the ignore flag do not touch
		// the disk again.
		LocalSaveGame<T>.LoadedSaveGame = data;

		return data;
	}

    /// <summary>
    /// Only the cached copy is replaced; nothing is written to disk.
    /// </summary>
    public static T OverwriteData(T _newData)
    {
        LocalSaveGame<T>.LoadedSaveGame = _newData;
        return _newData;
    }

    public static T CompressedAndEncryptedLoad(string path)
    {
        T returnValue = new T();

        using (var reader = new BinaryReader(File.Open(path, FileMode.Open)))
        {
            // Reads the Int32 prefix written by Save, then that many bytes. A truncated file
            // yields fewer bytes, which are still passed on to the decrypt step.
            int length = reader.ReadInt32();
            byte[] data = reader.ReadBytes(length);
            try
            {
                byte[] uncryptedData = DataEncryptor.CryptedAndZipped2Plain(data);
                returnValue = GFFSerializator<T>.Deserialize(uncryptedData);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        return returnValue;
    }

    public static T CompressedLoad(string path)
    {
        T returnValue = new T();

        using (var reader = new BinaryReader(File.Open(path, FileMode.Open)))
        {
            try
            {
				int length = reader.ReadInt32();
				byte[] data = reader.ReadBytes(length);

				// Same layout as the encrypted path, but only LZ4 decompression runs before
				// parsing.
				byte[] uncompressedData = DataCompressor.LZ4Decompress(data);
                returnValue = GFFSerializator<T>.Deserialize(uncompressedData);
            }
            catch(Exception ex)
            {
                throw ex;
            }
        }
        return returnValue;
    }

    public static T PlainLoad(string path)
    {
        // Raw JSON text with no length prefix is read; an empty file gives a new T.
        T returnValue = new T();
        using (StreamReader reader = new StreamReader(path))
        {
            string json = reader.ReadToEnd();
            if (json.Length != 0)
            {
                returnValue = GFFSerializator<T>.Deserialize(json);
            }
        }
        return returnValue;
    }

    /// <summary>
    /// With name "save" and user "player", the result is the root plus "save_player.enc". A backup
    /// puts "Backup/" before the name, and _randomId adds "_" and a GUID before the extension.
    /// Every mode except Plain uses "enc", and each OS account gets its own files.
    /// </summary>
    public static string GetCompleteAndUniquePath(string _fileName, ConversionMode fileMode, bool _randomId, bool _backup)
    {
		string directory = GetSaveFolderRoot();
		if (_backup)
		{
			directory += "Backup/";
		}

        string playerUserName = System.Environment.UserName;
        string extension = (fileMode != ConversionMode.Plain) ? SAVEGAME_COMPRESSED_EXTENSION : SAVEGAME_PLAIN_EXTENSION;

		string uniqueId = (!_randomId) ? string.Empty : "_" + Guid.NewGuid();

		return string.Format("{0}{1}_{2}{3}.{4}", directory, _fileName, playerUserName, uniqueId, extension) ;
    }

    public static string GetSaveFolderRoot()
    {
        return string.Format("{0}{1}", PERSISTENT_DATA_PATH, "/");
    }

    /// <summary>
    /// Removes only the main file. Because any non-plain mode maps to the "enc" extension, a
    /// Compressed save is deleted as well, while the backup stays.
    /// </summary>
    public static void Delete(string _fileName, bool _plain)
    {
        if (string.IsNullOrEmpty(_fileName))
        {
            return;
        }

        string path = GetCompleteAndUniquePath(_fileName, _plain ? ConversionMode.Plain : ConversionMode.CompressedAndEncrypted, false, false);
        if (File.Exists(path))
        {
            File.Delete(path);
        }
    }
}
