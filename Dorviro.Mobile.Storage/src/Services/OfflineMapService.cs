/*
 * Serves map tiles from an offline MBTiles file through BruTile. GetTile converts the caller's row
 * numbering when asked and reports every unavailable tile as null instead of throwing.
 */
using BruTile.MbTiles;
using SQLite;
using System;
using System.Linq;

namespace Dorviro.Mobile.Storage.Services
{
    public class OfflineMapService
    {
        private MbTilesTileSource _tileSource;

        public int MaxResolution { get; protected set; }

        public OfflineMapService(string basePath)
        {
            _tileSource = new MbTilesTileSource(new SQLiteConnectionString(basePath, false, key: "map"));
            // The highest zoom-level key in the tile schema, read once when the service is built.
            MaxResolution = _tileSource.Schema.Resolutions.Max(r => r.Key);
        }

        /// <summary>
        /// Returns a TMS tile (y+ is north)
        /// </summary>
        public Tuple<int, int, byte[]> GetTile(int col, int row, int level, bool invert = true)
        {
            try
            {
                if (_tileSource.Schema.Resolutions.ContainsKey(level))
                {
                    var width = _tileSource.Schema.GetTileWidth(level);
                    var height = _tileSource.Schema.GetTileHeight(level);

                    if (invert)
                    {
                        // Flips the row within the 2^level rows of this level. At level 3 there
                        // are 8 rows, so row 2 becomes 8 - 2 - 1 = 5.
                        row = (1 << level) - row - 1;
                    }
                    var tile = _tileSource.GetTile(new BruTile.TileInfo { Index = new BruTile.TileIndex(col, row, level) });
                    if (tile == null)
                    {
                        return null;
                    }
                    return Tuple.Create(width, height, tile);
                }
                return null;
            }
            catch
            {
                // Any exception while reading is swallowed and returned as null, the same result
                // as a missing level or tile.
                return null;
            }
        }
    }
}
