// Stand-in for Rg.Plugins.Popup.Contracts.IPopupNavigation: the popup stack the app pushes to
// and pops from, with the events through which the stand-in device follows it.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Events;
using Rg.Plugins.Popup.Pages;

namespace Rg.Plugins.Popup.Contracts
{
    public interface IPopupNavigation
    {
        /// <summary>Raised before a page is put on the stack and shown.</summary>
        event EventHandler<PopupNavigationEventArgs> Pushing;

        /// <summary>Raised after a page was put on the stack and its Appearing raised.</summary>
        event EventHandler<PopupNavigationEventArgs> Pushed;

        /// <summary>Raised before the top page is taken off the stack.</summary>
        event EventHandler<PopupNavigationEventArgs> Popping;

        /// <summary>Raised after a page was taken off the stack and its Disappearing raised.</summary>
        event EventHandler<PopupNavigationEventArgs> Popped;

        /// <summary>The open popups, the top one last.</summary>
        IReadOnlyList<PopupPage> PopupStack { get; }

        Task PushAsync(PopupPage page, bool animate = true);

        Task PopAsync(bool animate = true);

        Task PopAllAsync(bool animate = true);
    }
}
