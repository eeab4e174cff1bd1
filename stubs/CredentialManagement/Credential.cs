// Stand-in for the CredentialManagement library (CredentialManagement.dll), which wraps the
// Windows Credential Manager. Here each credential is a file in a per-user folder under the
// user's local application data, named after the target. Only the members the identity
// clients call.
using System;
using System.IO;
using System.Text;

namespace CredentialManagement
{
    public enum CredentialType
    {
        Generic = 1
    }

    public enum PersistanceType
    {
        LocalComputer = 2
    }

    public class Credential
    {
        public string Target { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }

        public CredentialType Type { get; set; } = CredentialType.Generic;

        public PersistanceType PersistanceType { get; set; } = PersistanceType.LocalComputer;

        private static string StoreFolder =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "CredentialManagement");

        private string FilePath
        {
            get
            {
                if (string.IsNullOrEmpty(Target))
                {
                    throw new InvalidOperationException("Target must be set.");
                }

                // The target is hex-encoded so any name makes a valid file name.
                var name = new StringBuilder();
                foreach (var b in Encoding.UTF8.GetBytes(Target))
                {
                    name.Append(b.ToString("x2"));
                }

                return Path.Combine(StoreFolder, name + ".cred");
            }
        }

        public bool Exists()
        {
            return File.Exists(FilePath);
        }

        /// <summary>
        /// This reads back the four lines that Save writes, in the same order. The library instead
        /// reads the entry from the Windows Credential Manager.
        /// </summary>
        public bool Load()
        {
            if (!Exists())
            {
                return false;
            }

            var lines = File.ReadAllLines(FilePath);
            Type = (CredentialType)int.Parse(lines[0]);
            PersistanceType = (PersistanceType)int.Parse(lines[1]);
            Username = Decode(lines[2]);
            Password = Decode(lines[3]);
            return true;
        }

        /// <summary>
        /// The credential goes to a file under local application data, with the user name and
        /// password Base64-encoded. The library writes it to the Windows Credential Manager
        /// instead.
        /// </summary>
        public bool Save()
        {
            try
            {
                Directory.CreateDirectory(StoreFolder);
                File.WriteAllLines(FilePath, new[]
                {
                    ((int)Type).ToString(),
                    ((int)PersistanceType).ToString(),
                    Encode(Username),
                    Encode(Password)
                });
                return true;
            }
            catch (IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }

        public bool Delete()
        {
            if (!Exists())
            {
                return false;
            }

            File.Delete(FilePath);
            return true;
        }

        private static string Encode(string value)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(value ?? string.Empty));
        }

        private static string Decode(string value)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(value));
        }
    }
}
