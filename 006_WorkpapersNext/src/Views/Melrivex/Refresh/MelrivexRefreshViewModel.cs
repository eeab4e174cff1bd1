/*
 * Builds the refresh dialog's two options: a Transactions connection, preselected as Connection,
 * and a second one for the API type passed in. The OK command closes Window with a true result and
 * the Cancel command closes it with false.
 */
using System.Collections.Generic;
using System.Windows;
using Workpapers.Next.Common;
using Workpapers.Next.DTOs.MelrivexCirrus;
using Workpapers.Next.Mappers;
using Workpapers.Next.Services.Connections;
using Workpapers.Next.Views.Base;
using Workpapers.Next.Views.Melrivex.Refresh.Commands;

namespace Workpapers.Next.Views.Melrivex.Refresh
{
  public class MelrivexRefreshViewModel : ViewModelBase
  {
    public Window Window;
    public ICollection<Connection> Connections { get; set; }
    public Connection Connection { get; set; }
    public OkCommand OkCommand { get; set; }
    public CancelCommand CancelCommand { get; set; }

    public MelrivexRefreshViewModel(Window window, CirrusApiType apiType)
    {
      Initialise(window, apiType);
    }

    /// <summary>
    /// Initialise data.
    /// </summary>
    private void Initialise(Window window, CirrusApiType apiType)
    {
      Window = window;
      Connections = new List<Connection>();

      Connection = new Connection(CirrusApiType.Transactions);
      Connections.Add(Connection);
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
      // GetDescription supplies the display name, and a null or empty description falls back to
      // "Melrivex".
      Name = apiType.GetDescription();

      if (string.IsNullOrEmpty(Name))
      {
        Name = "Melrivex";
      }

      // The enum is cast by its underlying value to the Cirrus source-data CirrusApiType before
      // being mapped to a thumbnail file name.
      Icon = $"/Workpapers.Next.Addin;component/Resources/Thumbnails/{CirrusApiTypeToIconSourceMapper.Map((DTOs.Cirrus.SourceData.CirrusApiType)apiType)}";
    }
  }
}
