// Stand-in for Rg.Plugins.Popup.Services.PopupNavigation: one popup stack for the app. Push
// shows a page over the current one (its Parent the app's main page, so the popup's Navigation
// reaches the app; Appearing raised); pop takes the top one off (Disappearing raised). The work
// is done at once on the calling thread; failures end up in the returned task, as with an async
// method.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        public static IPopupNavigation Instance { get; } = new PopupStackNavigation();
    }

    internal sealed class PopupStackNavigation : IPopupNavigation
    {
        private readonly List<PopupPage> _stack = new List<PopupPage>();

        public IReadOnlyList<PopupPage> PopupStack => _stack.AsReadOnly();

        public Task PushAsync(PopupPage page, bool animate = true)
        {
            try
            {
                if (page == null)
                {
                    throw new ArgumentNullException(nameof(page));
                }
                if (_stack.Contains(page))
                {
                    throw new InvalidOperationException("The page is already in the popup stack.");
                }
                if (Application.Current != null)
                {
                    page.Parent = Application.Current.MainPage;
                }
                _stack.Add(page);
                page.SendAppearing();
                return Task.CompletedTask;
            }
            catch (Exception ex)
            {
                return Task.FromException(ex);
            }
        }

        public Task PopAsync(bool animate = true)
        {
            try
            {
                if (_stack.Count == 0)
                {
                    throw new InvalidOperationException("There is no page in the popup stack.");
                }
                PopTop();
                return Task.CompletedTask;
            }
            catch (Exception ex)
            {
                return Task.FromException(ex);
            }
        }

        public Task PopAllAsync(bool animate = true)
        {
            try
            {
                if (_stack.Count == 0)
                {
                    throw new InvalidOperationException("There is no page in the popup stack.");
                }
                while (_stack.Count > 0)
                {
                    PopTop();
                }
                return Task.CompletedTask;
            }
            catch (Exception ex)
            {
                return Task.FromException(ex);
            }
        }

        private void PopTop()
        {
            var page = _stack[_stack.Count - 1];
            _stack.RemoveAt(_stack.Count - 1);
            page.SendDisappearing();
        }
    }
}
