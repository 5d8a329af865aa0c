/*
 * Builds the Json.NET settings used to turn game data into JSON and back, and wraps them with
 * byte-level compression and encryption. A lazily created singleton owns one default settings
 * object that uses full type names and a fixed set of converters; CreateSelializerSettings builds
 * a fresh equivalent for another type-name mode. GFFSerializator<T> serializes with these
 * settings. On load, TryToDeserialize first undoes the configured ConversionMode and, if that
 * fails, retries the other modes until one parses. SerializedAndConvert is the matching write
 * path.
 */
using System;

using Newtonsoft.Json;

public class GFFSerializationSettings
{
    /// <summary>
    /// It is created on the first read of Instance and then reused for the rest of the process.
    /// </summary>
    static GFFSerializationSettings instance;
    protected JsonSerializerSettings serializerSettings;

    private GFFSerializationSettings()
    {
        serializerSettings = new JsonSerializerSettings();
        // TypeNameHandling.All writes a $type entry for every object, so polymorphic fields come
        // back as their concrete types.
        serializerSettings.TypeNameHandling = TypeNameHandling.All;
        // This converter list must stay identical to the one in CreateSelializerSettings, or data
        // written with one settings object may not read back with the other.
        serializerSettings.Converters.Add(new Vector2Converter());
        serializerSettings.Converters.Add(new Vector3Converter());
        serializerSettings.Converters.Add(new Vector4Converter());
        serializerSettings.Converters.Add(new QuaternionConverter());
        serializerSettings.Converters.Add(new OnlineTaskManagerDataConverter());
        serializerSettings.Converters.Add(new Newtonsoft.Json.Converters.CryptedDataConverter());
        serializerSettings.Converters.Add(new ScrambledIntConverter());
    }

    public static GFFSerializationSettings Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GFFSerializationSettings();
            }

            return instance;
        }
    }

    /// <summary>
    /// This returns the shared object, not a copy, so changing it affects every later call that
    /// falls back to the defaults.
    /// </summary>
    public JsonSerializerSettings DefaultSerializerSettings
    {
        get
        {
            return serializerSettings;
        }
    }

    /// <summary>
    /// Each call builds a new, unshared settings object, so callers may alter it freely.
    /// </summary>
    public JsonSerializerSettings CreateSelializerSettings(TypeNameHandling _typeNameHandling)
    {
        var serializerSettings = new JsonSerializerSettings();
        serializerSettings.TypeNameHandling = _typeNameHandling;
        serializerSettings.Converters.Add(new Vector2Converter());
        serializerSettings.Converters.Add(new Vector3Converter());
        serializerSettings.Converters.Add(new Vector4Converter());
        serializerSettings.Converters.Add(new QuaternionConverter());
        serializerSettings.Converters.Add(new OnlineTaskManagerDataConverter());
        serializerSettings.Converters.Add(new Newtonsoft.Json.Converters.CryptedDataConverter());
        serializerSettings.Converters.Add(new ScrambledIntConverter());

        return serializerSettings;
    }
}


public class GFFSerializator <T> where T : new()
{
    /// <summary>
    /// Null settings fall back to the shared defaults, and the output is indented.
    /// </summary>
    public static string Serialize(T _object, JsonSerializerSettings _settings = null)
    {
        if (_settings == null)
        {
            _settings = GFFSerializationSettings.Instance.DefaultSerializerSettings;
        }

        return JsonConvert.SerializeObject(_object, Formatting.Indented, _settings);
    }

    public static string Serialize(T _object, TypeNameHandling _typeNameHandling)
    {
        JsonSerializerSettings serializerSettings = GFFSerializationSettings.Instance.CreateSelializerSettings(_typeNameHandling);
        return Serialize(_object, serializerSettings);
    }

    public static T Deserialize(byte[] _object, TypeNameHandling? _typeNameHandling = null)
    {
        // The bytes are decoded as UTF-8 text before parsing.
        string json = System.Text.Encoding.UTF8.GetString(_object);
		return Deserialize(json, _typeNameHandling);
    }

    public static T Deserialize(string _object, TypeNameHandling? _typeNameHandling = null)
    {
        // With no mode given, the shared default settings are reused; with a mode, fresh settings
        // are built for it.
        return Deserialize(_object, _typeNameHandling == null ? GFFSerializationSettings.Instance.DefaultSerializerSettings : GFFSerializationSettings.Instance.CreateSelializerSettings(_typeNameHandling == null ? TypeNameHandling.All : (TypeNameHandling)_typeNameHandling));
    }

    public static T Deserialize(string _object, JsonSerializerSettings _settings)
    {
        if (_settings == null)
        {
            _settings = GFFSerializationSettings.Instance.DefaultSerializerSettings;
        }

        return JsonConvert.DeserializeObject<T>(_object, _settings);
    }

    /// <summary>
    /// This is decrypt-and-parse with a fallback. ConversionMode.None means use
    /// GameFSM.Instance.writeMode. For example, data written as Compressed while writeMode is
    /// CompressedAndEncrypted makes the first attempt throw; the loop then skips None and
    /// CompressedAndEncrypted, tries the other modes in enum order, and stops at Compressed.
    /// _hasErrors reports whether the last attempt failed, and on failure the result is default(T).
    /// </summary>
    public static T TryToDeserialize(byte[] _fileBytes, out bool _hasErrors, ConversionMode _conversionMode = ConversionMode.None)
	{
        T returneValue = default(T);
        byte[] _serializedBytes = null;
        bool _hasErrorsAux = false;

        if (_conversionMode == ConversionMode.None)
        {
            _conversionMode = GameFSM.Instance.writeMode;
        }

        try
        {
            _serializedBytes = DataEncryptor.ConvertToPlainTest(_fileBytes, _conversionMode);
            returneValue = Deserialize(_serializedBytes);
        }
        catch (Exception ex)
        {
            string s = string.Format("[WARNING] Fail to type {1} using Method: {2} Exception: {0}", ex, typeof(T).ToString(), _conversionMode.ToString());
            _hasErrorsAux = true;
        }

        // En caso de fallar la desencriptación, probar diferentes opciones ya que puede ser que los datos se hayan guardado 
        // con diferentes opciones de encriptación en diferentes ejecuciones de la App
        if ( _hasErrorsAux || _serializedBytes == null )
        {
            // Every enum value is tried in declaration order, apart from None and the mode already
            // tried above.
            var values = Enum.GetValues(typeof(ConversionMode));
            _hasErrorsAux = false;
            foreach (var _mehod in values)
            {
                var _method = (ConversionMode)_mehod;
                if (_method == ConversionMode.None || _method == _conversionMode )
                {
                    continue;
                }

                try
                {
                    _serializedBytes = DataEncryptor.ConvertToPlainTest(_fileBytes, _method);
                    returneValue = Deserialize(_serializedBytes);
                    _hasErrorsAux = false;
                }
                catch (Exception ex)
                {
                    string s = string.Format("[WARNING] Fail to deserialize: Type {0} Using Method: {1}. Exception {2}", typeof(T), _method, ex);
                    _hasErrorsAux = true;
                }

                // The loop stops at the first mode that both converts and parses, so a later mode
                // can never replace a successful result.
                if (!_hasErrorsAux && _serializedBytes != null)
                {
                    break;
                }
            }

            if (_hasErrorsAux || _serializedBytes == null)
            {
                string s = string.Format("[ERROR] Error to deserialize type {0} Using Method: {1} after trying all conversion methods", typeof(T), _conversionMode);
            }
        }

        _hasErrors = _hasErrorsAux;
        return returneValue;
    }


    /// <summary>
    /// Serializes with the default settings, then applies LZ4 compression for Compressed or the
    /// encrypt-and-zip step for CompressedAndEncrypted. Every other mode, including Plain, returns
    /// null, and LocalSaveGame.Save writes nothing for null data.
    /// </summary>
    public static byte[] SerializedAndConvert(T _object, ConversionMode _conversionMode)
    {
        byte[] fileBytes = null;
        string serializedData = Serialize(_object, (JsonSerializerSettings)null);
        fileBytes = System.Text.Encoding.UTF8.GetBytes(serializedData);
        
        if (_conversionMode == ConversionMode.Compressed)
        {
            fileBytes = DataCompressor.LZ4Compress(fileBytes);
        }
        else if (_conversionMode == ConversionMode.CompressedAndEncrypted)
        {
            fileBytes = DataEncryptor.Plain2CryptedAndZipped(fileBytes);
        }
        else
        {
            return null;
        }
        return fileBytes;
    }
}
