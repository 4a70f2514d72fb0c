namespace Dorviro.Mobile.Core.Services.Platform
{
    public interface ILocationService
    {
    }
}
