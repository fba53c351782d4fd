using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Arkanoid
{
    /// <summary>
    /// Encrypts the game's files (config, campaigns, levels, block types) and the stored user
    /// password. What it writes it reads back; the bytes of a file are what the server stores.
    /// </summary>
    public class Crypter
    {
        private static readonly byte[] mKey = Encoding.ASCII.GetBytes("Arkanoid.Crypter.UserData.Key.01");
        /// <summary>
        /// Key of the game elements (block types) that ship with the game.
        /// </summary>
        private static readonly byte[] mGameElementKey = Encoding.ASCII.GetBytes("Arkanoid.Crypter.GameElements.01");
        private static readonly byte[] mIV = Encoding.ASCII.GetBytes("Arkanoid.IV.0001");

        private static SymmetricAlgorithm CreateAlgorithm(bool gameElement)
        {
            Rijndael rijndael = Rijndael.Create();
            rijndael.Key = gameElement ? mGameElementKey : mKey;
            rijndael.IV = mIV;
            return rijndael;
        }

        /// <summary>
        /// Opens a writer whose text is stored encrypted in path once it is closed.
        /// </summary>
        public static TextWriter GetEncryptingTextWriter(string path, bool gameElement)
        {
            Stream file = new FileStream(path, FileMode.Create, FileAccess.Write);
            CryptoStream encrypted = new CryptoStream(file, CreateAlgorithm(gameElement).CreateEncryptor(), CryptoStreamMode.Write);
            return new StreamWriter(encrypted, new UTF8Encoding(false));
        }

        /// <summary>
        /// Opens a reader of the decrypted text of path; throws FileNotFoundException when path
        /// does not exist.
        /// </summary>
        public static TextReader GetDecryptingTextReader(string path, bool gameElement)
        {
            byte[] md5;
            return GetDecryptingTextReader(path, gameElement, out md5);
        }

        /// <summary>
        /// As GetDecryptingTextReader(path, gameElement); md5 is the hash of the file's bytes as
        /// read.
        /// </summary>
        public static TextReader GetDecryptingTextReader(string path, bool gameElement, out byte[] md5)
        {
            byte[] data = File.ReadAllBytes(path);
            md5 = MD5.Create().ComputeHash(data);
            CryptoStream decrypted = new CryptoStream(new MemoryStream(data), CreateAlgorithm(gameElement).CreateDecryptor(), CryptoStreamMode.Read);
            return new StreamReader(decrypted, Encoding.UTF8);
        }

        /// <summary>
        /// Encrypts a string, e.g. the user password.
        /// </summary>
        public static byte[] GetEncryptedArray(string text)
        {
            byte[] plain = Encoding.UTF8.GetBytes(text == null ? "" : text);
            return CreateAlgorithm(false).CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length);
        }

        /// <summary>
        /// Decrypts what GetEncryptedArray made; null (nothing stored yet) gives an empty string.
        /// </summary>
        public static string GetDecryptedString(byte[] data)
        {
            if (data == null)
                return "";
            return Encoding.UTF8.GetString(CreateAlgorithm(false).CreateDecryptor().TransformFinalBlock(data, 0, data.Length));
        }
    }
}
