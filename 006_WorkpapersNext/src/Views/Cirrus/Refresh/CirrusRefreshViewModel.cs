/*
 * Builds the choice list for the refresh dialog: an Active Ledger connection, which is also the
 * initial selection, and one for the API type passed in. The OK and Cancel commands close Window
 * with a true or false result.
 */
using System.Collections.Generic;
using System.Windows;
using Workpapers.Next.Common;
using Workpapers.Next.DTOs.Cirrus.SourceData;
using Workpapers.Next.Mappers;
using Workpapers.Next.Views.Base;
using Workpapers.Next.Views.Cirrus.Refresh.Commands;

namespace Workpapers.Next.Views.Cirrus.Refresh
{

    public class CirrusRefreshViewModel : ViewModelBase
    {
        public Window Window;

        public ICollection<Connection> Connections { get; set; }
        public Connection Connection { get; set; }

        public OkCommand OkCommand { get; set; }
        public CancelCommand CancelCommand { get; set; }

        public CirrusRefreshViewModel(Window window, CirrusApiType apiType)
        {
            Initialise(window, apiType);
        }

        private void Initialise(Window window, CirrusApiType apiType)
        {
            Window = window;
            Connections = new List<Connection>();
            // The selected Connection is the same object as the first list entry.
            Connection = new Connection(CirrusApiType.ActiveLedger);
            Connections.Add(Connection);
            // If apiType is itself ActiveLedger, the list holds two entries of the same type.
            Connections.Add(new Connection(apiType));

            OkCommand = new OkCommand(this);
            CancelCommand = new CancelCommand(this);
        }
    }

    public class Connection
    {
        public string Icon { get; set; }
        public string Name { get; set; }
        public CirrusApiType ApiType { get; set; }

        public Connection(CirrusApiType apiType)
        {
            ApiType = apiType;
            Name = apiType.GetDescription();
            // Falls back to a fixed label when the enum value has no description.
            if (string.IsNullOrEmpty(Name))
            {
                Name = "Active Ledger & Reporting";
            }
            // Icon is a resource path under the add-in assembly's thumbnails folder, and the
            // mapper supplies the file name.
            Icon = "/Workpapers.Next.Addin;component/Resources/Thumbnails/" +
                   CirrusApiTypeToIconSourceMapper.Map(apiType);
        }
    }
}
