/*
 * Keeps byte arrays under string keys in the app's own documents folder, one file per key, so they
 * outlive the process: the saved password and the version and language marks of DbRepository.
 * The file name is the key's UTF-8 bytes in hex, so any key gives a valid name.
 */
using System;
using System.IO;
using System.Text;
using LMS.Interfaces;

namespace LMS.Droid.Services
{
    public class KeyVaultStorage : ISecureStorage
    {
        private readonly string _vaultFolder;

        public KeyVaultStorage()
        {
            _vaultFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "KeyVault");
        }

        public void Store(string key, byte[] dataBytes)
        {
            Directory.CreateDirectory(_vaultFolder);
            File.WriteAllBytes(GetKeyPath(key), dataBytes);
        }

        /// <summary>
        /// Returns null for a key that is not stored.
        /// </summary>
        public byte[] Retrieve(string key)
        {
            return Contains(key) ? File.ReadAllBytes(GetKeyPath(key)) : null;
        }

        public void Delete(string key)
        {
            if (Contains(key))
            {
                File.Delete(GetKeyPath(key));
            }
        }

        public bool Contains(string key)
        {
            return File.Exists(GetKeyPath(key));
        }

        private string GetKeyPath(string key)
        {
            return Path.Combine(_vaultFolder, BitConverter.ToString(Encoding.UTF8.GetBytes(key)).Replace("-", string.Empty));
        }
    }
}
