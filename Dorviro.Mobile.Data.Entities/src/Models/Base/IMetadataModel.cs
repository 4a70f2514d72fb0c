/*
 * Read-only view of an entity's last update time and delete flag.
 */
using System;

namespace Dorviro.Mobile.Data.Entities.Models.Base
{
    public interface IMetadataModel
    {
		DateTime LastUpdate
		{
			get;
		}

		bool Delete
		{
			get;
		}
    }
}
