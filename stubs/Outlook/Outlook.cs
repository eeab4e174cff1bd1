// Stands in for Outlook's interop assembly (Microsoft.Office.Interop.Outlook): the application,
// its MAPI namespace and the mail item the add-in drafts. There is no Outlook here, so a draft is
// written as an .html file (with its To and Subject in a header comment) into the drafts folder:
// %LOCALAPPDATA%/OutlookStandIn/Drafts, or the folder named by OUTLOOK_STANDIN_DRAFTS.
using System;
using System.IO;

namespace Microsoft.Office.Interop.Outlook
{
    public enum OlItemType
    {
        olMailItem = 0
    }

    public class Application
    {
        public NameSpace GetNamespace(string Type)
        {
            return new NameSpace(Type);
        }

        public object CreateItem(OlItemType ItemType)
        {
            if (ItemType != OlItemType.olMailItem)
            {
                throw new ArgumentException("Only mail items can be created.", nameof(ItemType));
            }

            return new MailItem();
        }
    }

    public class NameSpace
    {
        internal NameSpace(string type)
        {
            Type = type;
        }

        public string Type { get; }

        public void Logon(object Profile, object Password, object ShowDialog, object NewSession)
        {
        }
    }

    public class MailItem
    {
        private string _path;

        public string To { get; set; }

        public string Subject { get; set; }

        public string HTMLBody { get; set; } = "";

        public static string DraftsFolder =>
            Environment.GetEnvironmentVariable("OUTLOOK_STANDIN_DRAFTS")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "OutlookStandIn", "Drafts");

        /// <summary>Saves the draft to the drafts folder; a later Save overwrites the same file.</summary>
        public void Save()
        {
            Directory.CreateDirectory(DraftsFolder);
            if (_path == null)
            {
                _path = Path.Combine(DraftsFolder, DateTime.Now.ToString("yyyyMMdd-HHmmss-fff") + "-" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".html");
            }

            File.WriteAllText(_path, "<!-- To: " + To + " -->\n<!-- Subject: " + Subject + " -->\n" + HTMLBody);
        }

        /// <summary>Outlook shows the draft for editing; here the draft is kept up to date on disk instead.</summary>
        public void Display(object Modal = null)
        {
            Save();
        }
    }
}
