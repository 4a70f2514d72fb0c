namespace Dorviro.Mobile.Core { }
