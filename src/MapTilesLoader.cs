/*
 * Supplies textures to MapTile objects through RequestTile. It looks up the tile's persisted
 * MapTileInfo and takes the sprite from memory first, then from the file on disk, and otherwise
 * starts a download. A finished download is written to disk, the disk cache is trimmed, and the
 * image is decoded and shown on every registered tile whose current id matches. The in-memory
 * sprites are static, so all loaders share them. UnloadAllTilesFromMemory destroys those sprites
 * and moves their status back to OnDisk.
 */
using UnityEngine;
using System;
using System.IO;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// Slippy-map tile cache of the scanner: download, then disk, then memory. The status of every tile
/// is kept in AllPersistentInfo.allCachedMapTiles, so the disk cache survives restarts.
/// </summary>
public class MapTilesLoader : MonoBehaviour
{
    /// <summary>
    /// A tile moves from Missing to Downloading, then OnDisk, then Loaded. An unload moves it back
    /// to OnDisk. A failed download, a failed disk read, or a disable during download moves it back
    /// to Missing.
    /// </summary>
    public enum MapTileStatus
    {
        Missing,
        Downloading,
        OnDisk,
        Loaded
    }

    public class MapTileInfo
    {
        /// <summary>
        /// Pixel width that ToMemory maps onto a fixed sprite size.
        /// </summary>
        public static int tileSize = 256;

        [JsonProperty(PropertyName = "x")]
        public int x;
        [JsonProperty(PropertyName = "y")]
        public int y;
        [JsonProperty(PropertyName = "zoomLevel")]
        public int zoomLevel;
        [JsonProperty(PropertyName = "status")]
        public MapTileStatus status = MapTileStatus.Missing;
        /// <summary>
        /// Refreshed on every request; RemoveOldTilesFromDisk deletes the oldest first.
        /// </summary>
        [JsonProperty(PropertyName = "lastUsed")]
        public DateTime lastUsed;

        [JsonIgnore]
        public string key { get { return Key(x, y, zoomLevel); } }

        /// <summary>
        /// Tile x 3, y 5 at zoom 4 gives the key "4/3/5".
        /// </summary>
        public static string Key(int x, int y, int zoomLevel) {
            return zoomLevel + "/" + x + "/" + y;
        }

        /// <summary>
        /// Web-Mercator tile coordinates of a position; the integer part is the tile id, the fraction the place inside it.
        /// </summary>
        public static void WorldPosToTiles(out double x, out double y, double lon, double lat, int zoomLevel) {
            // At zoom 1, longitude 0 and latitude 0 give n 2, x 1.0, and y = (1 - log(0 + 1) / pi)
            // / 2 * 2 = 1.0. That is the corner of tile (1, 1). Going north lowers y.
            double n = Math.Pow(2d, zoomLevel);
            double latRad = lat * Math.PI / 180d;
            x = (lon + 180d) / 360d * n;
            y = (1d - Math.Log(Math.Tan(latRad) + 1d / Math.Cos(latRad)) / Math.PI) / 2d * n;
        }
    }

    /// <summary>
    /// Setting: environment variable MAP_TILES_URL ({z}, {x} and {y} are replaced by the tile id), default the game
    /// server's tiles (http://127.0.0.1:5080/tiles/{z}/{x}/{y}.png).
    /// </summary>
    public static string tileUrl {
        get {
            string url = Environment.GetEnvironmentVariable("MAP_TILES_URL");
            return string.IsNullOrEmpty(url) ? BackendAPI.serverUrl + "tiles/{z}/{x}/{y}.png" : url;
        }
    }
    public int maxTilesOnDisk = 500;

    /// <summary>
    /// Static, so it is shared by every loader and outlives any one of them; keys come from
    /// MapTileInfo.Key.
    /// </summary>
    private static Dictionary<string, Sprite> _tilesInMemory = new Dictionary<string, Sprite>();

    /// <summary>
    /// Tiles that receive finished downloads; destroyed tiles are dropped in Download.
    /// </summary>
    private List<MapTile> _tiles = new List<MapTile>();
    /// <summary>
    /// Lets OnDisable reset the downloads that it stops.
    /// </summary>
    private List<MapTileInfo> _downloads = new List<MapTileInfo>();

    private static Dictionary<string, MapTileInfo> allTiles {
        get {
            if (AllPersistentInfo.instance.allCachedMapTiles == null) {
                AllPersistentInfo.instance.allCachedMapTiles = new Dictionary<string, MapTileInfo>();
            }
            return AllPersistentInfo.instance.allCachedMapTiles;
        }
    }

    private static string tilesDirectory {
        get { return Path.Combine(Application.persistentDataPath, "MapTiles"); }
    }

    private static string TilePath(MapTileInfo info) {
        // Tile x 3, y 5 at zoom 4 is stored as 4_3_5.png.
        return Path.Combine(tilesDirectory, info.zoomLevel + "_" + info.x + "_" + info.y + ".png");
    }

    /// <summary>
    /// Shows the tile's texture at once when it is in memory or on disk, else downloads it and shows it when it arrives.
    /// </summary>
    public void RequestTile(MapTile tile) {
        if (!_tiles.Contains(tile)) {
            _tiles.Add(tile);
        }

        string key = MapTileInfo.Key(tile.x, tile.y, tile.zoomLevel);
        MapTileInfo info;
        if (!allTiles.TryGetValue(key, out info)) {
            info = new MapTileInfo { x = tile.x, y = tile.y, zoomLevel = tile.zoomLevel };
            allTiles[key] = info;
        }
        info.lastUsed = DateTime.UtcNow;

        Sprite sprite;
        // A Loaded tile whose sprite was unloaded or destroyed falls through to the disk read.
        if (info.status == MapTileStatus.Loaded && _tilesInMemory.TryGetValue(key, out sprite) && sprite != null) {
            tile.ShowTile(sprite);
            return;
        }
        if (info.status == MapTileStatus.Loaded || info.status == MapTileStatus.OnDisk) {
            sprite = LoadFromDisk(info);
            if (sprite != null) {
                tile.ShowTile(sprite);
                return;
            }
            // A missing or unreadable file makes the tile download again.
            info.status = MapTileStatus.Missing;
        }
        // A Downloading tile starts no second download; this tile is already registered and gets
        // the sprite when the first one ends.
        if (info.status == MapTileStatus.Missing) {
            info.status = MapTileStatus.Downloading;
            _downloads.Add(info);
            StartCoroutine(Download(info));
        }
    }

    private IEnumerator Download(MapTileInfo info) {
        string url = tileUrl.Replace("{z}", info.zoomLevel.ToString()).Replace("{x}", info.x.ToString()).Replace("{y}", info.y.ToString());
        WWW www = new WWW(url);
        yield return www;
        _downloads.Remove(info);

        byte[] bytes = www.bytes;
        // Marking the tile Missing lets a later request retry, while the tiles keep their
        // placeholder.
        if (!string.IsNullOrEmpty(www.error) || bytes == null || bytes.Length == 0) {
            Debug.LogWarning("Map tile download failed: " + url + " " + www.error);
            info.status = MapTileStatus.Missing;
            yield break;
        }

        try {
            Directory.CreateDirectory(tilesDirectory);
            File.WriteAllBytes(TilePath(info), bytes);
            info.status = MapTileStatus.OnDisk;
        } catch (Exception e) {
            Debug.LogWarning("Map tile not cached: " + e.Message);
        }
        // Trimming runs after the write, so the new file counts toward the limit.
        RemoveOldTilesFromDisk();

        Sprite sprite = ToMemory(info, bytes);
        if (sprite == null) {
            yield break;
        }
        string key = info.key;
        // The loop runs backwards, so RemoveAt skips no entry. Tiles that have moved on to another
        // id are left unchanged.
        for (int i = _tiles.Count - 1; i >= 0; i--) {
            if (_tiles[i] == null) {
                _tiles.RemoveAt(i);
            } else if (MapTileInfo.Key(_tiles[i].x, _tiles[i].y, _tiles[i].zoomLevel) == key) {
                _tiles[i].ShowTile(sprite);
            }
        }
    }

    private static Sprite LoadFromDisk(MapTileInfo info) {
        string path = TilePath(info);
        if (!File.Exists(path)) {
            return null;
        }
        try {
            return ToMemory(info, File.ReadAllBytes(path));
        } catch (Exception e) {
            Debug.LogWarning("Map tile not read: " + e.Message);
            return null;
        }
    }

    private static Sprite ToMemory(MapTileInfo info, byte[] bytes) {
        // LoadImage resizes the texture to the image; on failure the texture is destroyed.
        Texture2D texture = new Texture2D(2, 2);
        if (!texture.LoadImage(bytes)) {
            Destroy(texture);
            return null;
        }
        // The sprite always spans tileSize/100 units, whatever the pixel size the server sent.
        Sprite sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100f * texture.width / MapTileInfo.tileSize);
        _tilesInMemory[info.key] = sprite;
        info.status = MapTileStatus.Loaded;
        return sprite;
    }

    /// <summary>
    /// Keeps at most maxTilesOnDisk tiles on disk, dropping the least recently used ones that are not in memory.
    /// </summary>
    private void RemoveOldTilesFromDisk() {
        // Loaded tiles have a different status, so they never count here.
        List<MapTileInfo> onDisk = allTiles.Values.Where(t => t.status == MapTileStatus.OnDisk).OrderBy(t => t.lastUsed).ToList();
        // With 503 tiles on disk and a limit of 500, the three oldest are removed.
        for (int i = 0; i < onDisk.Count - maxTilesOnDisk; i++) {
            try {
                File.Delete(TilePath(onDisk[i]));
            } catch (Exception e) {
                Debug.LogWarning("Map tile not deleted: " + e.Message);
            }
            // The entry is dropped even if deleting the file failed, so a later request starts
            // again from Missing.
            allTiles.Remove(onDisk[i].key);
        }
    }

    public static void UnloadAllTilesFromMemory() {
        foreach (KeyValuePair<string, Sprite> pair in _tilesInMemory) {
            if (pair.Value != null) {
                Destroy(pair.Value.texture);
                Destroy(pair.Value);
            }
            MapTileInfo info;
            // Back to OnDisk, so the next request reads the file again.
            if (allTiles.TryGetValue(pair.Key, out info) && info.status == MapTileStatus.Loaded) {
                info.status = MapTileStatus.OnDisk;
            }
        }
        // The dictionary is cleared after the loop, because changing it inside foreach would
        // throw.
        _tilesInMemory.Clear();
    }

    private void OnDisable() {
        // Coroutines end with the object, so unfinished downloads are marked missing to be fetched again later.
        StopAllCoroutines();
        for (int i = 0; i < _downloads.Count; i++) {
            if (_downloads[i].status == MapTileStatus.Downloading) {
                _downloads[i].status = MapTileStatus.Missing;
            }
        }
        _downloads.Clear();
    }
}
