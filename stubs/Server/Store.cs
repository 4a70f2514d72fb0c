// Stand-in for the app's REST backend storage: the rows of the data file named at start, plus what
// clients post (kept in memory only), and the access tokens issued at sign-in and refresh.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Dorviro.Server
{
    public class Store
    {
        private readonly object _lock = new object();
        private readonly Dictionary<string, List<JsonObject>> _rows;
        private readonly List<JsonObject> _users;
        private readonly Dictionary<string, int> _tokens = new Dictionary<string, int>();

        /// <summary>
        /// The data file holds "users" and one array of rows per entity key (lower-case class name).
        /// </summary>
        public Store(string dataFile)
        {
            var rows = JsonSerializer.Deserialize<Dictionary<string, List<JsonObject>>>(File.ReadAllText(dataFile));
            _users = rows["users"];
            rows.Remove("users");
            _rows = new Dictionary<string, List<JsonObject>>(rows, StringComparer.OrdinalIgnoreCase);
        }

        public JsonObject FindUser(string username)
        {
            return _users.FirstOrDefault(u => (string)u["username"] == username);
        }

        public JsonObject FindUser(int id)
        {
            return _users.FirstOrDefault(u => (int)u["id"] == id);
        }

        #region ### TOKENS ###

        public string IssueToken(int userId)
        {
            var token = Guid.NewGuid().ToString("N");
            lock (_lock)
            {
                _tokens[token] = userId;
            }
            return token;
        }

        /// <summary>
        /// Returns the id of the user the token was issued to, or null when the token is unknown.
        /// </summary>
        public int? UserOf(string token)
        {
            lock (_lock)
            {
                return token != null && _tokens.TryGetValue(token, out var userId) ? userId : null;
            }
        }

        public void DropToken(string token)
        {
            lock (_lock)
            {
                _tokens.Remove(token);
            }
        }

        /// <summary>
        /// How many of the next calls to the protected routes are refused whatever their token, as a
        /// backend refuses an access token it no longer takes; a refresh still renews the token.
        /// </summary>
        public int RefusedCalls { get; set; }

        /// <summary>
        /// True when this call is one of the RefusedCalls (and counts it).
        /// </summary>
        public bool RefuseCall()
        {
            lock (_lock)
            {
                if (RefusedCalls <= 0)
                {
                    return false;
                }
                RefusedCalls--;
                return true;
            }
        }

        #endregion

        #region ### ROWS ###

        /// <summary>
        /// The rows of the entity whose lastUpdate is later than since (all rows when since is null),
        /// ordered by id. An unknown entity has no rows.
        /// </summary>
        public List<JsonObject> Rows(string entity, DateTimeOffset? since)
        {
            lock (_lock)
            {
                if (!_rows.TryGetValue(entity, out var rows))
                {
                    return new List<JsonObject>();
                }
                return rows.Where(r => since == null || ParseDate((string)r["lastUpdate"]) > since)
                           .OrderBy(r => (int)r["id"])
                           .ToList();
            }
        }

        /// <summary>
        /// Stores the row under the entity: an id of zero or less (or none) gets a new one, else the
        /// stored row with that id is replaced. lastUpdate becomes now. Returns the stored row.
        /// </summary>
        public JsonObject Save(string entity, JsonObject row)
        {
            lock (_lock)
            {
                if (!_rows.TryGetValue(entity, out var rows))
                {
                    rows = _rows[entity] = new List<JsonObject>();
                }
                var id = (int?)row["id"] ?? 0;
                if (id <= 0)
                {
                    id = rows.Select(r => (int)r["id"]).DefaultIfEmpty(0).Max() + 1;
                }
                row["id"] = id;
                row["lastUpdate"] = DateTimeOffset.UtcNow.ToString("o", CultureInfo.InvariantCulture);
                row["delete"] ??= false;
                rows.RemoveAll(r => (int)r["id"] == id);
                rows.Add(row);
                return row;
            }
        }

        /// <summary>
        /// True when a stored row of the entity has the same value in one of the fields.
        /// </summary>
        public bool Exists(string entity, JsonObject row, params string[] fields)
        {
            lock (_lock)
            {
                return _rows.TryGetValue(entity, out var rows)
                    && rows.Any(r => fields.Any(f => (string)r[f] != null && (string)r[f] == (string)row[f]));
            }
        }

        #endregion

        public static DateTimeOffset ParseDate(string value)
        {
            return DateTimeOffset.Parse(value, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal);
        }
    }
}
