// Stand-in for BruTile.MbTiles' MbTilesTileSource (BruTile.MbTiles): reads the zoom levels, tile size and
// tiles of an MBTiles file (SQLite; tiles(zoom_level, tile_column, tile_row, tile_data), rows counted from
// the bottom).
using SQLite;

namespace BruTile.MbTiles
{
    public class MbTilesTileSource
    {
        private readonly SQLiteConnection _connection;

        public TileSchema Schema { get; } = new TileSchema();

        public MbTilesTileSource(SQLiteConnectionString connectionString)
        {
            _connection = new SQLiteConnection(connectionString);
            foreach (var level in _connection.QueryScalars<int>("select distinct zoom_level from tiles"))
            {
                // The tile size comes from the PNG header of one tile of the level; other formats
                // count as 256 pixels.
                var tile = _connection.ExecuteScalar<byte[]>("select tile_data from tiles where zoom_level = ? limit 1", level);
                var isPng = tile.Length >= 24 && tile[1] == 'P' && tile[2] == 'N' && tile[3] == 'G';
                Schema.Resolutions[level] = new Resolution
                {
                    TileWidth = isPng ? ReadBigEndian(tile, 16) : 256,
                    TileHeight = isPng ? ReadBigEndian(tile, 20) : 256
                };
            }
        }

        /// <summary>
        /// Returns the tile's bytes, or null when the file has no such tile.
        /// </summary>
        public byte[] GetTile(TileInfo tileInfo)
        {
            return _connection.ExecuteScalar<byte[]>(
                "select tile_data from tiles where zoom_level = ? and tile_column = ? and tile_row = ?",
                tileInfo.Index.Level, tileInfo.Index.Col, tileInfo.Index.Row);
        }

        private static int ReadBigEndian(byte[] bytes, int offset)
        {
            return (bytes[offset] << 24) | (bytes[offset + 1] << 16) | (bytes[offset + 2] << 8) | bytes[offset + 3];
        }
    }
}
