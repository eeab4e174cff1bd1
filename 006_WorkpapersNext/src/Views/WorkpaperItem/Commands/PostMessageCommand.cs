/*
 * Posts the typed text as a new message on the item's conversation, saving an unsaved item first
 * so it has an Id to post against. The box is cleared before posting and refilled with the text if
 * saving fails or anything throws, and a successful post reloads the data so the new message
 * appears.
 */
using System;
using Workpapers.Next.Services;
using Workpapers.Next.Views.Base;
using Workpapers.Next.Common;

namespace Workpapers.Next.Views.WorkpaperItem.Commands;

public class PostMessageCommand(WorkpaperItemViewModel viewModel) : CommandBase
{
    private readonly WorkpaperItemViewModel _viewModel = viewModel;
    private readonly ApiService _apiService = new();

    public override async void Execute(object parameter)
    {
        var message = _viewModel.NewMessage;
        _viewModel.IsLoading = true;
        try
        {
            // IsLoading is already true here, but the finally block still resets it on this early
            // return.
            if (string.IsNullOrEmpty(message)) return;

            _viewModel.NewMessage = null;
            var ok = _viewModel.Id != Guid.Empty;
            if (!ok)
            {
                ok = await _viewModel.Save();
            }
            if (ok)
            {
                var service = new WorkpaperItemService();
                await service.PostMessage(_viewModel.Id, message);

                await _viewModel.LoadData();
            }
            else
            {
                _viewModel.NewMessage = message;
            }
        }
        catch (Exception e)
        {
            _viewModel.ErrorMessage = e.GetBestMessage();
            _viewModel.NewMessage = message;
        }
        finally
        {
            _viewModel.IsLoading = false;
        }
    }
}
