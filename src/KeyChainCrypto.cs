/*
 * Encrypts and decrypts strings with DES, deriving both the 8-byte key and the 8-byte IV from one
 * secret string. Plaintext is encoded as UTF-16 through Encoding.Unicode, and the ciphertext is
 * carried as Base64. Decrypt therefore only restores text that Crypt produced with the same
 * secret.
 */
using System.Text;               // UTF8Encoding
using System.Security.Cryptography;  // SymmetricAlgorithm
using Convert = System.Convert;

public class KeyChainCrypto
{
    private static void GetKeys(string secret, out byte[] key, out byte[] iv)
    {
        byte[] secretBytes = Encoding.UTF8.GetBytes(secret);
        key = new byte[8];
        iv = new byte[8];

        // Key bytes are the secret's first UTF-8 bytes, padded with its last byte, so for "abc"
        // the key is a,b,c,c,c,c,c,c. An empty secret has no bytes and throws when indexed.
        for (int i = 0; i < key.Length; ++i)
        {
            if (secretBytes.Length <= i)
            {
                key[i] = secretBytes[secretBytes.Length - 1];
            }
            else
            {
                key[i] = secretBytes[i];
            }
        }

        // IV bytes are the secret's bytes read backwards, padded with its first byte, so for "abc"
        // the IV is c,b,a,a,a,a,a,a.
        for (int i = 0; i < iv.Length; ++i)
        {
            if (secretBytes.Length - 1 - i < 0)
            {
                iv[i] = secretBytes[0];
            }
            else
            {
                iv[i] = secretBytes[secretBytes.Length - 1 - i];
            }
        }
    }

    public static string Crypt (string text, string secret)
    {
        byte[] key; byte[] iv;
        GetKeys(secret, out key, out iv);

        SymmetricAlgorithm des = DES.Create ();
        ICryptoTransform encryptor = des.CreateEncryptor (key, iv);

        byte[] bytes = Encoding.Unicode.GetBytes (text);
        byte[] encrypted = encryptor.TransformFinalBlock(bytes, 0, bytes.Length);

        return Convert.ToBase64String(encrypted);
    }

    public static string Decrypt (string text, string secret)
    {
        byte[] key; byte[] iv;
        GetKeys(secret, out key, out iv);

        SymmetricAlgorithm des = DES.Create ();
        ICryptoTransform decryptor = des.CreateDecryptor (key, iv);

        byte[] encryptedBytes = Convert.FromBase64String (text);
        byte[] decryptedBytes = decryptor.TransformFinalBlock(encryptedBytes, 0, encryptedBytes.Length);

        return Encoding.Unicode.GetString (decryptedBytes);
    }
}
