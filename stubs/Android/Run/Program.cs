// Host part of this stand-in device (no vendor type): launches the app as Android would - creates MainActivity and
// runs its OnCreate - and shows it on the terminal screen, which reads the user's commands from standard input.
using System;
using Dorviro.Host;
using Dorviro.Mobile.Droid.Views;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

// Popups are shown outside the application's pages, so the platform is told when one opens or closes.
PopupNavigation.Instance.Pushed += (sender, popup) => HeadlessPlatform.AttachPopup(popup);
PopupNavigation.Instance.Popped += (sender, popup) => HeadlessPlatform.DetachPopup(popup);

HeadlessPlatform.Start(new MainActivity());

new TerminalScreen(Application.Current, () => PopupNavigation.Instance.PopupStack, () => PopupNavigation.Instance.PopAsync())
    .Run(Console.In, Console.Out);
