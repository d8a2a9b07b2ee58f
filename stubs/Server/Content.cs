using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace PictureHunt.Server
{
    // One account of the stand-in server, keyed by UID.
    public class Account
    {
        public string UID, FacebookID = "", Name = "", Email = "";
        public int ChipA;
        public int RewardCount;
        public long LastRewardDate;
        public int[] Items = new int[3];
        public Dictionary<string, int> Packs = new Dictionary<string, int>();
        public byte[] PlayerData;
        public Dictionary<string, float> Challenge = new Dictionary<string, float>();
    }

    // The data file content.json, field by field.
    public class Content
    {
        public int Keys;
        public int UiVersion;
        public int MusicVersion;
        public List<string> Ui;
        public List<string> Music;
        public List<ErrorPoint> ErrorPoint;
        public List<Pack> Packs;
        [JsonPropertyName("shopItem")]
        public List<ShopItem> ShopItem;
    }

    public class ErrorPoint
    {
        public string SpriteName;
        public float PositionX, PositionY, ImageSizeX, ImageSizeY;
    }

    public class Pack
    {
        public string Name, PageName, PageTitle, MapFileName;
        public List<Stage> Stages;
    }

    public class Stage
    {
        public StageMap StageMap;
    }

    public class StageMap
    {
        public List<MapInfo> Map;
    }

    public class MapInfo
    {
        public string MapFileName;
        [JsonPropertyName("bundlePath")]
        public string BundlePath;
        public int Version;
        public string StageMapName;
    }

    public class ShopItem
    {
        public string PackId, PackName;
        [JsonPropertyName("price")]
        public int Price;
    }
}
