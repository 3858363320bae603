/*
 * Encrypts and decrypts strings with DES, using a key derived from the password by
 * Rfc2898DeriveBytes over 1000 iterations and salted with a fresh random IV. Encrypt returns
 * Base64 of the 8-byte IV followed by the ciphertext. TryDecrypt reads that IV back, derives the
 * same key and decrypts. Any failure there comes back as false with an empty result.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

public class DESEncryption : IEncryption {
    private const int Iterations = 1000;

    public string Encrypt(string plainText, string password) {
        if (plainText == null) {
            throw new ArgumentNullException("plainText");
        }

        if (string.IsNullOrEmpty(password)) {
            throw new ArgumentNullException("password");
        }

        DESCryptoServiceProvider cryptoProvider = new DESCryptoServiceProvider();
        cryptoProvider.GenerateIV();

        Rfc2898DeriveBytes rfc2898Bytes = new Rfc2898DeriveBytes(password, cryptoProvider.IV, Iterations);
        // DES takes an 8-byte key, so only 8 bytes are drawn from the derivation.
        byte[] key = rfc2898Bytes.GetBytes(8);

        using (MemoryStream ms = new MemoryStream()) {
            using (CryptoStream cs = new CryptoStream(ms, cryptoProvider.CreateEncryptor(key, cryptoProvider.IV), CryptoStreamMode.Write)) {
                // Written to the raw MemoryStream rather than the CryptoStream, so the IV precedes
                // the ciphertext unencrypted; TryDecrypt relies on this layout.
                ms.Write(cryptoProvider.IV, 0, cryptoProvider.IV.Length);
                byte[] b = System.Text.Encoding.UTF8.GetBytes(plainText);
                cs.Write(b, 0, b.Length);
                // Pads and writes the last block before the buffer is read; without it the output
                // would be cut short.
                cs.FlushFinalBlock();
                return Convert.ToBase64String(ms.ToArray());
            }
        }
    }

    public bool TryDecrypt(string cipherText, string password, out string plainText) {
        if (string.IsNullOrEmpty(cipherText) || string.IsNullOrEmpty(password)) {
            plainText = string.Empty;
            return false;
        }

        try {
            byte[] b = Convert.FromBase64String(cipherText);
            using (MemoryStream ms = new MemoryStream(b)) {
                DESCryptoServiceProvider cryptoProvider = new DESCryptoServiceProvider();

                byte[] iv = new byte[8];
                // Reads the IV prefix and leaves the stream positioned at the ciphertext for the
                // decryptor.
                ms.Read(iv, 0, iv.Length);

                Rfc2898DeriveBytes rfc2898Bytes = new Rfc2898DeriveBytes(password, iv, Iterations);
                byte[] key = rfc2898Bytes.GetBytes(8);
                using (CryptoStream cs = new CryptoStream(ms, cryptoProvider.CreateDecryptor(key, iv), CryptoStreamMode.Read)) {
                    using (StreamReader sr = new StreamReader(cs)) {
                        plainText = sr.ReadToEnd();
                        return true;
                    }
                }
            }
        } catch (Exception e) {
            Console.WriteLine(e);
            plainText = string.Empty;
            return false;
        }
    }
}
