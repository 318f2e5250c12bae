/// <summary>
/// Turns a comma-separated list of decimal byte values into a string through
/// OPS.Rsa.Process.Decrypt, called with a fixed key argument and a key size of 1024. If that class
/// has no hash function yet, the first call sets it to SHA-1. When useCache is true, results are
/// stored per input string in a static dictionary. A cached entry is returned even when a later
/// call passes useCache false. Byte.Parse throws on any part that is not a number from 0 to 255.
/// </summary>
public class StringDecryptor
{

    public static string SkipTag = "##__DoNot__##";
    static System.Collections.Generic.Dictionary<string, string> decryptedCache =
        new System.Collections.Generic.Dictionary<string, string>();

    static byte[] ComputeSha1(byte[] data)
    {
        System.Security.Cryptography.HashAlgorithm algorithm = System.Security.Cryptography.SHA1.Create();
        return algorithm.ComputeHash(data);
    }
    public static string DecryptString(
        string encrypted, bool useCache)
    {
        string key = string.Empty;
        int keySize = 1024;
        if(OPS.Rsa.Process.HashFunction == null)
        {
            OPS.Rsa.Process.HashFunction
                 = ComputeSha1;
        }
        string result = null;
        if (!decryptedCache
            .TryGetValue(encrypted,
            out result))
        {
            string[] parts = encrypted
                .Split(new char[] { ',' });
            System.Byte[] bytes
                = new System.Byte[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                bytes[i] = System.Byte
                    .Parse(parts[i]);
            }
            string decrypted = null;
            decrypted = OPS.Rsa.Process.Decrypt(
                key,
                keySize,
                bytes);

            if (useCache)
            {
                decryptedCache.Add(
                    encrypted,
                    decrypted);
            }

            result = decrypted;
        }

        return result;
    }
}
