using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Threading;

namespace ElmeNex.Core.Utils
{
	[Serializable]
	public abstract class ICryptedData
	{
		public delegate void Hacked();
		/// <summary>
		/// Add and remove swap the delegate with Interlocked.CompareExchange and retry when another
		/// thread changed it between the read and the swap. Concurrent subscriptions are therefore
		/// not lost.
		/// </summary>
		public static event Hacked OnHacked {
			// Thread-safe code
			add {
				// Copy to a temporary variable to be thread-safe.
				Hacked temporaryEvent;

				do {
					temporaryEvent = onHacked;
				} while (Interlocked.CompareExchange (ref onHacked, (Hacked)Delegate.Combine (temporaryEvent, value), temporaryEvent) != temporaryEvent);
			}

			remove {
				// Copy to a temporary variable to be thread-safe.
				Hacked temporaryEvent;

				do {
					temporaryEvent = onHacked;
				} while (Interlocked.CompareExchange (ref onHacked, (Hacked)Delegate.Remove (temporaryEvent, value), temporaryEvent) != temporaryEvent);
			}
		}
		protected static void RaiseOnHacked ()
		{
			if (onHacked != null)
				onHacked ();
		}
		public abstract string StringValue { get; set; }
		static System.Security.Cryptography.RandomNumberGenerator rand = System.Security.Cryptography.RandomNumberGenerator.Create();
		// Version config
		private const byte VERSION = 0;
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		static Hacked onHacked;

		/// <summary>
		/// Expects the layout that ToByteArray writes: byte 0 is the version and the rest is the
		/// payload. Only version 0 is understood, and any other version throws
		/// InvalidOperationException.
		/// </summary>
		public static ICryptedData FromByteArray(byte[] data)
		{
			byte version = data[0];
			byte[] payload = data.SubArray(1, data.Length - 1);

			switch (version)
			{
				case VERSION:
					return ByteArrayToObject(Decrypt(payload)) as ICryptedData;
                // Add extra version handlers if needed
                default:
					throw new InvalidOperationException();
			}
		}
        
        public byte[] ToByteArray()
        {
            byte[] payload = Encrypt(ObjectToByteArray(this));
            byte[] buff = new byte[payload.Length + 1];
            buff[0] = VERSION;
            Array.Copy(payload, 0, buff, 1, payload.Length);

            return buff;
        }

        protected static byte[] ObjectToByteArray(object obj)
        {
            if (obj == null)
                return null;
            BinaryFormatter bf = new BinaryFormatter();
            using (MemoryStream ms = new MemoryStream())
            {
                bf.Serialize(ms, obj);
                return ms.ToArray();    
            }
        }

        protected static object ByteArrayToObject(byte[] bytes)
        {
            if (bytes == null)
                return null;
            using (MemoryStream memStream = new MemoryStream())
            {
                BinaryFormatter binForm = new BinaryFormatter();
                memStream.Write(bytes, 0, bytes.Length);
                memStream.Seek(0, SeekOrigin.Begin);
                return binForm.Deserialize(memStream);
            }
        }

        /// <summary>
        /// The output is one byte longer than the input. Byte 0 stays random, and each later byte
        /// is the data byte XORed with the output byte before it; the random fill of those later
        /// bytes is overwritten. Example: data [7] with random first byte 3 gives [3, 4], and
        /// Decrypt computes 4 XOR 3 = 7.
        /// </summary>
        protected static byte[] Encrypt(byte[] data)
        {
            if (data == null)
				return null;
			
			byte[] result = new byte[data.Length + 1];
			rand.GetBytes(result);
			for(int i = 0; i < data.Length; i++)
			{
				result[i + 1] = (byte)(data[i] ^ result[i]);
			}
			return result;
        }

        /// <summary>
        /// Reverses Encrypt by XORing each byte with its predecessor. The input needs at least the
        /// leading random byte, and an input of exactly one byte gives an empty array.
        /// </summary>
        protected static byte[] Decrypt(byte[] data)
        {
            if (data == null)
				return null;
		
			byte[] result = new byte[data.Length - 1];
			for(int i = 0; i < result.Length; i++)
			{
				result[i] = (byte)(data[i + 1] ^ data[i]);
			}

			return result;
        }
	}

	[Serializable]
	public class CryptedData<T> : ICryptedData 
	{
		/// <summary>
		/// lasTick and origin throttle verification. nowTick counts whole seconds since
		/// DateTime.MinValue and lasTick starts at 0, so the first read always verifies.
		/// </summary>
		long lasTick = 0;
		DateTime origin = DateTime.MinValue;
		public CryptedData():this(default(T))
		{
		}
		public CryptedData(T data)
		{
			ProcessNewData(data);
		}

		public T CachedValue {
			get {
				return m_storedValue;
			}
		}
		T m_storedValue;

		byte[] Data;
		byte[] Hash;

		public T StoredValue{
			get {
				if (Data == null)
					return default(T);
				long nowTick;
				TimeSpan diff = DateTime.UtcNow - origin;
				nowTick = (long)diff.TotalSeconds;
				// Within the same second as the last verified read, the cached plain copy is
				// returned without any check.
				if (lasTick == nowTick)
					return CachedValue;
				else 
				{
					byte[] cleanData = Decrypt(Data);

					// Tampering is detected when the plain copy no longer serializes to the
					// decrypted bytes, or when Data no longer matches its MD5. In either case the
					// returned value comes from Data, not from the cached copy.
					if (!cleanData.SequenceEqual(ObjectToByteArray(m_storedValue)) || HashModifed ()) {
						RaiseOnHacked ();
					}
					lasTick = nowTick;
					return (T)ByteArrayToObject(cleanData);
				}
			}
			set {
				ProcessNewData(value);
			}
		}

		public override string StringValue {
			get {
				return StoredValue.ToString();
			}
			set {
				// Converts text to T, for example "42" to 42 when T is int. Text that does not
				// convert makes ChangeType throw.
				StoredValue = (T)System.Convert.ChangeType(value, typeof(T));
			}
		}
		public static bool operator == (CryptedData<T> v1, T v2) 
		{
			return v1 != null ? v1.StoredValue.Equals (v2) : false;
		}

		public static bool operator != (CryptedData<T> v1, T v2) 
		{
			return v1 != null ? !v1.StoredValue.Equals (v2) : true;
		}

		public override string ToString ()
		{
			return StoredValue.ToString ();
		}

		public override bool Equals (object obj)
		{
			if (obj is CryptedData<T>)
				return StoredValue.Equals (((CryptedData<T>)obj).StoredValue);
			// Any other object is cast to T, so a value of an unrelated type throws
			// InvalidCastException. Comparing and hashing all go through StoredValue and so can
			// trigger its check.
			return StoredValue.Equals ((T)obj);
		}

		/// <summary>
		/// Hides object.GetType: through a CryptedData&lt;T&gt; reference it returns typeof(T),
		/// while a call through object or ICryptedData still returns the wrapper type.
		/// </summary>
		public Type GetType ()
		{
			return typeof (T);
		}

		public override int GetHashCode ()
		{
			return StoredValue.GetHashCode ();
		}
			
		private byte[] MD5(byte[] originalBytes)
		{
			System.Security.Cryptography.MD5 md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
			return md5.ComputeHash(originalBytes);
		}

		private bool HashModifed()
		{
			return !Hash.SequenceEqual(MD5(Data));
		}

		private void ProcessNewData(T data)
		{
			Data = Encrypt (ObjectToByteArray (data));
			Hash = Data != null ? MD5 (Data) : null;
			m_storedValue = data;
		}
	}
}
namespace Newtonsoft.Json.Converters
{

	public class CryptedDataConverter : JsonConverter
	{

		/// <summary>
		/// Only int, float and string wrappers are written, each as {"value": x}, and any other
		/// value throws.
		/// </summary>
		public override void WriteJson (JsonWriter writer, object value, JsonSerializer serializer)
		{
			if (value is ElmeNex.Core.Utils.CryptedData<int>) {
				writer.WriteStartObject ();
				ElmeNex.Core.Utils.CryptedData<int> intData = value as ElmeNex.Core.Utils.CryptedData<int>;
				writer.WritePropertyName ("value");
				writer.WriteValue (intData.StoredValue);
				writer.WriteEndObject ();
			} else if (value is ElmeNex.Core.Utils.CryptedData<float>) {
				writer.WriteStartObject ();
				ElmeNex.Core.Utils.CryptedData<float> floatData = value as ElmeNex.Core.Utils.CryptedData<float>;
				writer.WritePropertyName ("value");
				writer.WriteValue (floatData.StoredValue);
				writer.WriteEndObject ();
			} else if (value is ElmeNex.Core.Utils.CryptedData<string>) {
				writer.WriteStartObject ();
				ElmeNex.Core.Utils.CryptedData<string> stringData = value as ElmeNex.Core.Utils.CryptedData<string>;
				writer.WritePropertyName ("value");
				writer.WriteValue (stringData.StoredValue);
				writer.WriteEndObject ();
			} else {
				throw new Exception ("CryptedData type not supported.");
			}

		}

		/// <summary>
		/// Accepts either {"value": x} or a bare number or string. The wrapper type follows the
		/// JSON token rather than objectType, so an integer token always yields
		/// CryptedData&lt;int&gt;.
		/// </summary>
		public override object ReadJson (JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			object result = null;

			if (reader.TokenType == JsonToken.Null) {
				throw new Exception ("Cannot convert null value");
			} else {
				if (reader.TokenType == JsonToken.StartObject) {
					reader.Read ();
					if (string.Compare (reader.Value.ToString (), "value", System.StringComparison.Ordinal) == 0) {
						reader.Read ();
					} else {
						throw new Exception ("Unexpected token or value when parsing CryptedData. Token: " + reader.TokenType + ", Value: " + reader.Value);
					}

					if (!(reader.TokenType == JsonToken.Integer ||
					          reader.TokenType == JsonToken.Float ||
					          reader.TokenType == JsonToken.String)) {
						throw new Exception ("Unexpected token parsing CryptedData. Expected Integer, Float or String.");
					}

					// Inside the object form a parse failure yields null instead of throwing,
					// while the bare form lets the exception propagate.
					try {
						result = ParseValue (reader);
					} catch (Exception) {
						// if for any reason data couldn't be decrypted assume default value
						result = null;
					}
					reader.Read ();
					if (reader.TokenType != JsonToken.EndObject) {
						throw new Exception ("Unexpected token parsing CryptedData. Expected EndObject");
					}

				} else {
					result = ParseValue (reader);
				}
			}

			return result;
		}

		public override bool CanConvert (Type objectType)
		{
			return (objectType == typeof(ElmeNex.Core.Utils.CryptedData<int>))
			|| (objectType == typeof(ElmeNex.Core.Utils.CryptedData<float>))
			|| (objectType == typeof(ElmeNex.Core.Utils.CryptedData<string>));
		} 

		private object ParseValue (JsonReader reader)
		{
			if (reader.TokenType == JsonToken.Integer) {
				ElmeNex.Core.Utils.CryptedData<int> value = new ElmeNex.Core.Utils.CryptedData<int> ();
				value.StoredValue = int.Parse (reader.Value.ToString ());
				return value;
			} else if (reader.TokenType == JsonToken.Float) {
				ElmeNex.Core.Utils.CryptedData<float> value = new ElmeNex.Core.Utils.CryptedData<float> ();
				value.StoredValue = float.Parse (reader.Value.ToString ());
				return value;
			} else {
				ElmeNex.Core.Utils.CryptedData<string> value = new ElmeNex.Core.Utils.CryptedData<string> (string.Empty);
				value.StoredValue = reader.Value.ToString ();
				return value;
			}
		}
	}
}
