/*
 * Encrypts text with AES and returns Base64 of a random IV followed by the ciphertext.
 * Descriptografar reverses this by taking the first 16 bytes back off as the IV.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace ManagerNFSe.Modelo.Dto
{
    /// <summary>
    /// Reversible cipher for the secrets kept in Configuracao.xml, so they are not stored as plain text.
    /// </summary>
    internal static class Criptografia
    {
        /// <summary>
        /// A SHA-256 hash is 32 bytes, so Aes runs with a 256-bit key, and both methods share it.
        /// </summary>
        private static readonly byte[] Chave = new SHA256Managed().ComputeHash(Encoding.UTF8.GetBytes("ManagerNFSe.Configuracao"));

        public static string Criptografar(string texto)
        {
            // Null and empty text come back unchanged, so an unset value stays unset.
            if (string.IsNullOrEmpty(texto)) return texto;

            using (var aes = Aes.Create())
            {
                aes.Key = Chave;
                // A fresh IV on each call makes the same text encrypt differently every time.
                aes.GenerateIV();
                var dados = Encoding.UTF8.GetBytes(texto);
                var cifrado = aes.CreateEncryptor().TransformFinalBlock(dados, 0, dados.Length);
                // For example, a 5-byte text pads to one 16-byte block, giving 16 + 16 = 32 bytes,
                // or 44 Base64 characters.
                var resultado = new byte[aes.IV.Length + cifrado.Length];
                aes.IV.CopyTo(resultado, 0);
                cifrado.CopyTo(resultado, aes.IV.Length);
                return Convert.ToBase64String(resultado);
            }
        }

        public static string Descriptografar(string texto)
        {
            if (string.IsNullOrEmpty(texto)) return texto;

            using (var aes = Aes.Create())
            {
                var dados = Convert.FromBase64String(texto);
                aes.Key = Chave;
                // Relies on the 16-byte IV prefix that Criptografar writes.
                var iv = new byte[16];
                Array.Copy(dados, iv, iv.Length);
                aes.IV = iv;
                return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(dados, 16, dados.Length - 16));
            }
        }
    }
}
