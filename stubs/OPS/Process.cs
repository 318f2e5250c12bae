// Stand-in for the obfuscator's OPS.Rsa.Process, so that StringDecryptor compiles. It decrypts
// nothing: the obfuscator's string decryption is not available here.
using System;

namespace OPS.Rsa
{
    public static class Process
    {
        public static Func<byte[], byte[]> HashFunction;

        public static string Decrypt(string key, int keySize, byte[] data)
        {
            throw new NotSupportedException(
                "OPS.Rsa.Process.Decrypt: the obfuscator's string decryption is not available here; no string is decrypted.");
        }
    }
}
