/*
 * Encrypts and decrypts byte arrays with a passphrase using Rijndael in CBC mode, and chains that
 * with DataCompressor's LZ4 calls to turn data into stored form and back. Every ciphertext is
 * self-contained: a fresh random 32-byte salt and a 32-byte IV come before the cipher bytes. The
 * key is derived again from the passphrase and salt on each call. The higher-level helpers take
 * GameFSM.Instance.gamePWD as the passphrase, so GameFSM must exist before they run.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class DataEncryptor
{
    // This constant determines the number of iterations for the password bytes generation function.
    private const int DerivationIterations = 1000;
    /// <summary>
    /// Keysize/8 = 32 bytes sets the key length, the block length and the salt and IV lengths
    /// alike. Changing it therefore shifts the stored layout, and data written before the change is
    /// parsed with the wrong offsets.
    /// </summary>
    private const int Keysize = 256;
    // This constant is used to determine the keysize of the encryption algorithm.


    /// <summary>
    /// Encrypts the bytes using AES algorithm
    /// </summary>
    /// <param name="plainTextBytes">Plain text.</param>
    /// <param name="passPhrase">Pass phrase.</param>
    public static byte[] EncryptToBytes(byte[] plainTextBytes, string passPhrase)
    {
        // Salt and IV is randomly generated each time, but is preprended to encrypted cipher text
        // so that the same Salt and IV values can be used when decrypting.
        var saltStringBytes = Generate256BitsOfRandomEntropy();
        var ivStringBytes = Generate256BitsOfRandomEntropy();

        var password = new Rfc2898DeriveBytes(passPhrase, saltStringBytes, DerivationIterations);
        // Rfc2898DeriveBytes derives the key with PBKDF2. Because the salt is new on each call,
        // the same plaintext and passphrase give a different key and ciphertext every time.
        var keyBytes = password.GetBytes(Keysize / 8);
        using (var symmetricKey = new RijndaelManaged())
        {
            // The 256-bit block size makes the IV 32 bytes, matching the IV written into the
            // output.
            symmetricKey.BlockSize = Keysize;
            symmetricKey.Mode = CipherMode.CBC;
            symmetricKey.Padding = PaddingMode.PKCS7;
            using (var encryptor = symmetricKey.CreateEncryptor(keyBytes, ivStringBytes))
            {
                using (var memoryStream = new MemoryStream())
                {
                    using (var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                    {
                        cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
                        cryptoStream.FlushFinalBlock();
                        // Create the final bytes as a concatenation of the random salt bytes, the random iv bytes and the cipher bytes.
                        var cipherTextBytes = saltStringBytes;
                        cipherTextBytes = cipherTextBytes.Concat(ivStringBytes).ToArray();
                        // The result has the layout [32 salt][32 IV][cipher]. With PKCS7, the
                        // cipher part is the plaintext length rounded up to the next multiple of
                        // 32, so 10 plaintext bytes give 32 cipher bytes and 96 bytes in total.
                        cipherTextBytes = cipherTextBytes.Concat(memoryStream.ToArray()).ToArray();
                        memoryStream.Close();
                        cryptoStream.Close();
                        return cipherTextBytes;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Encrypts the bytes using AES algorithm and Base 64 String
    /// </summary>
    /// <param name="plainTextBytes">Plain text bytes.</param>
    /// <param name="passPhrase">Pass phrase.</param>
    public static string EncryptToBase64String(byte[] plainTextBytes, string passPhrase)
    {
        return Convert.ToBase64String(EncryptToBytes(plainTextBytes, passPhrase));
    }

    /// <summary>
    /// Decrypts the string from base64 with a specific passphrase
    /// </summary>
    /// <returns>The from base64.</returns>
    /// <param name="cipherText">Cipher text.</param>
    /// <param name="passPhrase">Pass phrase.</param>
    public static byte[] DecryptFromBase64(string cipherText, string passPhrase)
    {
        // Get the complete stream of bytes that represent:
        // [32 bytes of Salt] + [32 bytes of IV] + [n bytes of CipherText]
        var cipherTextBytesWithSaltAndIv = Convert.FromBase64String(cipherText);
        // Get the saltbytes by extracting the first 32 bytes from the supplied cipherText bytes.
        var saltStringBytes = cipherTextBytesWithSaltAndIv.Take(Keysize / 8).ToArray();
        // Get the IV bytes by extracting the next 32 bytes from the supplied cipherText bytes.
        var ivStringBytes = cipherTextBytesWithSaltAndIv.Skip(Keysize / 8).Take(Keysize / 8).ToArray();
        // Get the actual cipher text bytes by removing the first 64 bytes from the cipherText string.
        var cipherTextBytes = cipherTextBytesWithSaltAndIv.Skip((Keysize / 8) * 2).Take(cipherTextBytesWithSaltAndIv.Length - ((Keysize / 8) * 2)).ToArray();

        var password = new Rfc2898DeriveBytes(passPhrase, saltStringBytes, DerivationIterations);
        var keyBytes = password.GetBytes(Keysize / 8);
        using (var symmetricKey = new RijndaelManaged())
        {
            symmetricKey.BlockSize = Keysize;
            symmetricKey.Mode = CipherMode.CBC;
            symmetricKey.Padding = PaddingMode.PKCS7;
            using (var decryptor = symmetricKey.CreateDecryptor(keyBytes, ivStringBytes))
            {
                using (var memoryStream = new MemoryStream(cipherTextBytes))
                {
                    using (var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                    {
                        // Plaintext is never longer than its ciphertext, so this buffer always
                        // suffices. The loop keeps reading because one Read may return fewer
                        // bytes. The array is then trimmed to the bytes actually decrypted, which
                        // drops the padding length.
                        byte[] plainTextBytes = new byte[cipherTextBytes.Length];

                        int totalRead = 0;
                        int read;
                        while ((read = cryptoStream.Read(plainTextBytes, totalRead, plainTextBytes.Length - totalRead)) > 0)
                        {
                            totalRead += read;
                        }
                        Array.Resize(ref plainTextBytes, totalRead);
                        memoryStream.Close();
                        cryptoStream.Close();
                        return plainTextBytes;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Generates a 256 bits of random entropy.
    /// </summary>
    /// <returns>The random bites.</returns>
    private static byte[] Generate256BitsOfRandomEntropy()
    {
        var randomBytes = new byte[Keysize / 8]; // 32 Bytes will give us 256 bits.
        var rngCsp = new RNGCryptoServiceProvider();
        {
            // Fill the array with cryptographically secure random bytes.
            rngCsp.GetBytes(randomBytes);
        }
        return randomBytes;
    }

    public static byte[] CryptedAndZipped2Plain(byte[] _cryptedAndZipped)
    {
        // The raw bytes are Base64-encoded only because DecryptFromBase64 takes a string, and it
        // decodes them straight back.
        var decrypted = DataEncryptor.DecryptFromBase64(System.Convert.ToBase64String(_cryptedAndZipped), GameFSM.Instance.gamePWD);

        var unzipped = DataCompressor.LZ4Decompress(decrypted);

        // Decodes the result as UTF-8, removes every NUL character and encodes again. The output
        // is therefore only meaningful for text, and embedded zeros are removed as well as
        // trailing ones.
        return System.Text.Encoding.UTF8.GetBytes(System.Text.Encoding.UTF8.GetString(unzipped).Replace("\0", string.Empty));
    }

    /// <summary>
    /// Trims trailing zero bytes but always keeps the first byte: [5,0,0] gives [5] and [0,0] gives
    /// [0]. An empty array, or one with no trailing zero, is returned as the same instance rather
    /// than a copy.
    /// </summary>
    public static byte[] RemoveZeroes(byte[] _input)
    {
        int lastIndex = _input.Length - 1;
        if (lastIndex != -1)
        {
            while (lastIndex > 0 && _input[lastIndex] == 0)
            {
                lastIndex--;
            }
        }

        if (lastIndex == _input.Length - 1)
        {
            return _input;
        }

        byte [] _output = new byte[lastIndex+1];
        System.Array.Copy(_input, 0, _output, 0, lastIndex + 1);
        return _output;
    }


    public static byte[] Plain2CryptedAndZipped(byte[] _plain)
    {
        // Compresses first and then encrypts, the reverse of CryptedAndZipped2Plain. The Base64
        // round trip yields the same bytes that EncryptToBytes returns.
        var compr = DataCompressor.LZ4Compress(_plain);

        var cryptedBase64 = DataEncryptor.EncryptToBase64String(compr, GameFSM.Instance.gamePWD);

        return System.Convert.FromBase64String(cryptedBase64);
    }

    public static byte[] Compressed2Encrypted(byte[] _compressed)
    {
        // Produces the same layout as Plain2CryptedAndZipped for data that is already compressed,
        // skipping the compression step.
        return EncryptToBytes(_compressed, GameFSM.Instance.gamePWD);
    }


    public static void PrintBytes(string context, byte[] input)
    {
        string rawBytes = "";
        for (int i = 0; i < input.Length; i++)
        {
            rawBytes += input[i].ToString() + " ";
        }
    }

    public static byte[] ConvertToPlainTest(byte[] _input, ConversionMode _conversionMode = ConversionMode.None)
    {
        byte[] result = null;
        // None means fall back to GameFSM.Instance.writeMode. Any mode other than Compressed or
        // CompressedAndEncrypted, including a writeMode of None, leaves the result null.
        if (_conversionMode == ConversionMode.None)
        {
            _conversionMode = GameFSM.Instance.writeMode;
        }

        switch (_conversionMode)
        {
            case ConversionMode.Compressed:
                result = DataCompressor.LZ4Decompress(_input);
                break;
            case ConversionMode.CompressedAndEncrypted:
                result = DataEncryptor.CryptedAndZipped2Plain(_input);
                break;
        }
        return result;
    }
}
