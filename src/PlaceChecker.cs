using UnityEngine;

/// <summary>
/// Tells what lies under a map position from the colour of the loaded map tile there, so spots are not put on water
/// or inside buildings.
/// </summary>
public static class PlaceChecker
{
    public enum PlaceType
    {
        Unknown,
        Ground,
        Road,
        Water,
        Other
    }

    /// <summary>
    /// Unknown when the tile under the position is not on screen or not loaded yet.
    /// </summary>
    public static PlaceType CheckPlaceForMarker(double lon, double lat, int zoomLevel, ref MapTile[,] tilesOnScreen) {
        if (tilesOnScreen == null) {
            return PlaceType.Unknown;
        }

        double x, y;
        MapTilesLoader.MapTileInfo.WorldPosToTiles(out x, out y, lon, lat, zoomLevel);
        int tileX = Mathf.FloorToInt((float)x);
        int tileY = Mathf.FloorToInt((float)y);

        foreach (MapTile tile in tilesOnScreen) {
            if (tile == null || tile.x != tileX || tile.y != tileY || tile.zoomLevel != zoomLevel) {
                continue;
            }
            Texture2D texture = tile.loadedTexture;
            if (texture == null) {
                return PlaceType.Unknown;
            }
            // Tile rows count southward while texture rows count upward.
            int px = Mathf.Clamp((int)((x - tileX) * texture.width), 0, texture.width - 1);
            int py = Mathf.Clamp(texture.height - 1 - (int)((y - tileY) * texture.height), 0, texture.height - 1);
            return Classify(texture.GetPixel(px, py));
        }
        return PlaceType.Unknown;
    }

    /// <summary>
    /// Colours of the usual street map style: blue water, white or yellow roads, light or green ground; the rest
    /// (buildings, rails, dark areas) is Other.
    /// </summary>
    private static PlaceType Classify(Color c) {
        if (c.a < 0.5f) {
            return PlaceType.Unknown;
        }
        if (c.b > c.r + 0.1f && c.b >= c.g) {
            return PlaceType.Water;
        }
        if (Mathf.Min(c.r, Mathf.Min(c.g, c.b)) > 0.97f || (c.r > 0.9f && c.g > 0.75f && c.b < 0.8f)) {
            return PlaceType.Road;
        }
        if (c.g > c.r + 0.05f && c.g > c.b + 0.05f) {
            return PlaceType.Ground;
        }
        if ((c.r + c.g + c.b) / 3f >= 0.88f) {
            return PlaceType.Ground;
        }
        return PlaceType.Other;
    }
}
