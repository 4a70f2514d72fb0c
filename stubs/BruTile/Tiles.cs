// Stand-in for BruTile's tile types (assembly BruTile): the tile index, tile info and schema that
// OfflineMapService reads.
using System.Collections.Generic;

namespace BruTile
{
    /// <summary>
    /// A tile's column, row and zoom level.
    /// </summary>
    public struct TileIndex
    {
        public int Col { get; }
        public int Row { get; }
        public int Level { get; }

        public TileIndex(int col, int row, int level)
        {
            Col = col;
            Row = row;
            Level = level;
        }
    }

    public class TileInfo
    {
        public TileIndex Index { get; set; }
    }

    /// <summary>
    /// The tile size in pixels at one zoom level.
    /// </summary>
    public class Resolution
    {
        public int TileWidth { get; set; }
        public int TileHeight { get; set; }
    }

    /// <summary>
    /// The zoom levels a tile source holds, keyed by level.
    /// </summary>
    public class TileSchema
    {
        public IDictionary<int, Resolution> Resolutions { get; } = new Dictionary<int, Resolution>();

        public int GetTileWidth(int level)
        {
            return Resolutions[level].TileWidth;
        }

        public int GetTileHeight(int level)
        {
            return Resolutions[level].TileHeight;
        }
    }
}
