using System;

namespace Dorviro.Mobile.Core.Models
{
    public interface IUserIdentity
    {
        /// <summary>
        /// Despite the name, an absolute point in time, not a duration.
        /// </summary>
        DateTimeOffset ExpiresIn { get; }
    }
}
