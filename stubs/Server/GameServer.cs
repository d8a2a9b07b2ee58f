// The stand-in for the game's HTTP server. A game's server is not rebuilt: this plain server only lets
// Rennerio.GameConnect and its callers run (its protocol is read off GameConnect). It listens on loopback only,
// keeps the accounts keyed by UID, one file each in its data folder (read at start, written on each change, so a
// restart continues them), and answers each action (a form POSTed to any path ending in
// index.php, field "action") from the request and that state. Under /files/ it serves by GET what it builds
// from content.json (the pack list, the map files, zip "bundles" of placeholder art and sound, their
// manifests) and the player data each account uploaded.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace PictureHunt.Server
{
    public class GameServer
    {
        private const string NoKey = "鑰匙不足";

        private static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR4nGNgAAIAAAUAAXpeqz8AAAAASUVORK5CYII=");
        private static readonly byte[] Wav = SilentWav();
        private static readonly JsonSerializerOptions Json = new JsonSerializerOptions
        {
            IncludeFields = true,
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
        };

        // The actions that may change an account; after each, its file is written.
        private static readonly HashSet<string> Changes = new HashSet<string>
        {
            "Login", "UpdateFacebookAccount", "Upload_PlayerData", "UpdateDailyInfo", "UseTimeItem",
            "Hint", "GameOver", "verify_Ads", "FailFlow", "BuyChip", "Update_Ch_Mode1"
        };

        private readonly object Lock = new object();
        private readonly Dictionary<string, Account> Accounts = new Dictionary<string, Account>();
        private WebApplication App;
        private string Folder;

        public string Address { get; private set; }
        public DateTime Today { get; private set; }
        public Content Content { get; private set; }

        public static GameServer Start(string url, DateTime today, string data)
        {
            GameServer server = new GameServer();
            server.Today = today;
            server.Content = JsonSerializer.Deserialize<Content>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "content.json")), Json);
            server.Folder = Directory.CreateDirectory(data).FullName;
            foreach (string file in Directory.GetFiles(server.Folder, "*.json"))
            {
                Account account = JsonSerializer.Deserialize<Account>(File.ReadAllBytes(file), Json);
                server.Accounts[account.UID] = account;
            }

            // Only the port of the url is used: the server always binds 127.0.0.1.
            WebApplicationBuilder builder = WebApplication.CreateEmptyBuilder(new WebApplicationOptions());
            builder.WebHost.UseKestrelCore().ConfigureKestrel(options => options.Listen(IPAddress.Loopback, new Uri(url).Port));
            server.App = builder.Build();
            server.App.Run(server.Handle);
            server.App.StartAsync().GetAwaiter().GetResult();
            server.Address = server.App.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
            return server;
        }

        public Account Account(string uid)
        {
            lock (Lock)
            {
                return Open(uid);
            }
        }

        public void Stop()
        {
            App.StopAsync().GetAwaiter().GetResult();
            App.DisposeAsync().AsTask().GetAwaiter().GetResult();
        }

        internal void WaitForShutdown()
        {
            App.WaitForShutdown();
        }

        private async Task Handle(HttpContext context)
        {
            HttpRequest request = context.Request;
            HttpResponse response = context.Response;
            string files = request.Scheme + "://" + request.Host + "/files/";

            if (HttpMethods.IsGet(request.Method) && request.Path.StartsWithSegments("/files", out PathString rest))
            {
                string path = rest.Value.TrimStart('/');
                byte[] data;
                lock (Lock)
                {
                    data = GetFile(path);
                }
                response.StatusCode = data == null ? 404 : 200;
                response.ContentType = path.EndsWith(".json") || path.EndsWith(".txt") ? "application/json; charset=utf-8" : "application/octet-stream";
                await response.Body.WriteAsync(data ?? Array.Empty<byte>());
                return;
            }

            if (!HttpMethods.IsPost(request.Method) || !request.Path.Value.EndsWith("index.php"))
            {
                response.StatusCode = 404;
                return;
            }

            IFormCollection form = request.HasFormContentType ? await request.ReadFormAsync() : FormCollection.Empty;
            object answer;
            lock (Lock)
            {
                answer = Act(form, files, out Account account);
                if (account != null && Changes.Contains(form["action"].ToString()))
                {
                    File.WriteAllBytes(Path.Combine(Folder, account.UID + ".json"), JsonSerializer.SerializeToUtf8Bytes(account, Json));
                }
            }
            if (answer == null)
            {
                response.StatusCode = 400;
                await response.WriteAsync("bad request");
            }
            else if (answer is string text)
            {
                response.ContentType = "text/plain; charset=utf-8";
                await response.WriteAsync(text);
            }
            else
            {
                response.ContentType = "application/json; charset=utf-8";
                await response.WriteAsync(JsonSerializer.Serialize(answer, Json));
            }
        }

        // One action, under the lock: an object to answer as JSON, a string as plain text, null for 400; the
        // account it acted on.
        private object Act(IFormCollection form, string files, out Account account)
        {
            string Field(string key) => form[key].ToString();

            string uid = Field("UID");
            account = uid == "" ? null : Open(uid);

            switch (Field("action"))
            {
                case "Login":
                    if (account == null)
                    {
                        string facebookId = Field("FacebookID");
                        account = facebookId == "" ? null : Accounts.Values.FirstOrDefault(a => a.FacebookID == facebookId);
                        if (account == null)
                        {
                            account = Open(Guid.NewGuid().ToString("N"));
                            if (facebookId != "")
                            {
                                Bind(account, form);
                            }
                        }
                    }
                    return new { result = new { account.UID, account.ChipA, account.FacebookID, account.Name, account.Email } };

                case "UpdateFacebookAccount":
                {
                    Account bound = Accounts.Values.FirstOrDefault(a => a.FacebookID != "" && a.FacebookID == Field("FacebookID"));
                    if (bound == null)
                    {
                        bound = account;
                        Bind(account, form);
                    }
                    return new { result = new { bound.UID, bound.ChipA } };
                }

                case "Download_GameData":
                    if (Field("FileIndex") == "PackList")
                    {
                        return files + "Pack.txt";
                    }
                    if (Field("FileIndex") == "getStageFile")
                    {
                        Pack pack = Content.Packs.FirstOrDefault(p => p.Name == Field("StageIndex"));
                        int.TryParse(Field("PlayStage"), out int level);
                        MapInfo map = pack?.Stages[0].StageMap.Map.ElementAtOrDefault(level - 1);
                        if (map == null)
                        {
                            return null;
                        }
                        string bundle = files + "bundles/" + map.BundlePath;
                        return new { DownloadPath = new { bundleFile = bundle, bundleManifest = bundle + ".manifest", StageSetting = files + "maps/" + map.MapFileName } };
                    }
                    return null;

                case "DownloadUI":
                    return new { version = Content.UiVersion, DownloadPath = new { bundleFile = files + "bundles/ui", bundleManifest = files + "bundles/ui.manifest" } };

                case "DownloadMusic":
                    return new { version = Content.MusicVersion, DownloadPath = new { bundleFile = files + "bundles/music", bundleManifest = files + "bundles/music.manifest" } };

                case "Upload_PlayerData":
                {
                    IFormFile file = form.Files["saveFile"];
                    if (file != null)
                    {
                        MemoryStream stream = new MemoryStream();
                        file.CopyTo(stream);
                        account.PlayerData = stream.ToArray();
                    }
                    return new { result = file != null };
                }

                case "Download_PlayerData":
                    return account.PlayerData == null ? (object)new { result = false }
                        : new { result = true, URL = files + "player/" + Uri.EscapeDataString(account.UID) + "/GameData.dat" };

                case "QueryDailyInfo":
                    return new { account.RewardCount, account.LastRewardDate, Today = (long)(Today.Date - DateTime.UnixEpoch).TotalSeconds };

                case "UpdateDailyInfo":
                    account.RewardCount = int.Parse(Field("RewardCount"));
                    account.LastRewardDate = long.Parse(Field("LastRewardDate"));
                    // Days 1-2 give a time item I, 3-4 a II, 5-6 a III, day 7 a key.
                    if (account.RewardCount == 7)
                    {
                        account.ChipA++;
                    }
                    else if (account.RewardCount >= 1 && account.RewardCount <= 6)
                    {
                        account.Items[(account.RewardCount - 1) / 2]++;
                    }
                    return Items(account);

                case "QueryUserItem":
                    return Items(account);

                case "UseTimeItem":
                {
                    int.TryParse(Field("ItemID"), out int item);
                    bool used = item >= 1 && item <= 3 && account.Items[item - 1] > 0;
                    if (used)
                    {
                        account.Items[item - 1]--;
                    }
                    return new { result = used };
                }

                case "Hint":
                case "GameOver":
                    return account.ChipA < 1 ? new { result = NoKey } : (object)new { ChipA = --account.ChipA };

                case "GameOverAds":
                    return new { result = true };

                case "verify_Ads":
                    return new { ChipA = ++account.ChipA };

                case "FailFlow":
                    for (int i = 0; i < 3; i++)
                    {
                        account.Items[i]++;
                    }
                    return Items(account);

                case "verify_store":
                    return new { result = "receipt not verified" };

                case "Download_ShopInfo":
                    return new { shopItem = Content.ShopItem };

                case "QueryChipCount":
                    account.Packs.TryGetValue(Field("PID"), out int count);
                    return new { result = count };

                case "BuyChip":
                {
                    ShopItem item = Content.ShopItem.FirstOrDefault(s => s.PackId == Field("ChipID"));
                    if (item == null || account.ChipA < item.Price)
                    {
                        return new { result = item == null ? "no such pack" : NoKey };
                    }
                    account.ChipA -= item.Price;
                    account.Packs[item.PackId] = account.Packs.GetValueOrDefault(item.PackId) + 1;
                    return new { account.ChipA };
                }

                case "Query_Ch_Mode1":
                    return account.Challenge.Select(c => new { Stage = c.Key, PlayTime = c.Value }).ToList();

                case "Update_Ch_Mode1":
                {
                    string tag = Field("tagName");
                    float time = float.Parse(Field("Time"), CultureInfo.InvariantCulture);
                    if (account.Challenge.TryGetValue(tag, out float best) && best <= time)
                    {
                        return new { };
                    }
                    account.Challenge[tag] = time;
                    return new { ChipA = ++account.ChipA };
                }

                default:
                    return null;
            }
        }

        private Account Open(string uid)
        {
            if (!Accounts.TryGetValue(uid, out Account account))
            {
                account = new Account { UID = uid, ChipA = Content.Keys };
                Accounts[uid] = account;
            }
            return account;
        }

        private static void Bind(Account account, IFormCollection form)
        {
            account.FacebookID = form["FacebookID"].ToString();
            account.Name = form["Name"].ToString();
            account.Email = form["Email"].ToString();
        }

        private static object Items(Account account)
        {
            return new { TimeItemICount = account.Items[0], TimeItemIICount = account.Items[1], TimeItemIIICount = account.Items[2] };
        }

        private IEnumerable<MapInfo> Maps()
        {
            return Content.Packs.SelectMany(p => p.Stages).SelectMany(s => s.StageMap.Map);
        }

        // A file under /files/, or null: Pack.txt, maps/<MapFileName>, bundles/<bundle>[.manifest], player/<UID>/GameData.dat.
        private byte[] GetFile(string path)
        {
            if (path == "Pack.txt")
            {
                return JsonSerializer.SerializeToUtf8Bytes(new { Content.Packs }, Json);
            }
            if (path.StartsWith("maps/"))
            {
                string name = path.Substring("maps/".Length);
                return Maps().Any(m => m.MapFileName == name) ? JsonSerializer.SerializeToUtf8Bytes(new { Content.ErrorPoint }, Json) : null;
            }
            if (path.StartsWith("player/"))
            {
                string[] parts = path.Split('/');
                return parts.Length == 3 && parts[2] == "GameData.dat" && Accounts.TryGetValue(parts[1], out Account account) ? account.PlayerData : null;
            }
            if (path.StartsWith("bundles/"))
            {
                string name = path.Substring("bundles/".Length);
                bool manifest = name.EndsWith(".manifest");
                List<string> entries = Entries(manifest ? name.Substring(0, name.Length - ".manifest".Length) : name);
                if (entries == null)
                {
                    return null;
                }
                return manifest ? Encoding.UTF8.GetBytes("ManifestFileVersion: 0\nAssets:\n" + string.Concat(entries.Select(e => "- " + e + "\n"))) : Zip(entries);
            }
            return null;
        }

        // The asset names in a bundle: "ui", "music" or a map's bundlePath.
        private List<string> Entries(string bundle)
        {
            return bundle == "ui" ? Content.Ui.Select(n => n + ".png").ToList()
                : bundle == "music" ? Content.Music.Concat(Content.Packs.Select(p => p.Name)).Select(n => n + ".wav").ToList()
                : Maps().Any(m => m.BundlePath == bundle) ? Content.ErrorPoint.Select(p => p.SpriteName).Prepend("Background").Select(n => n + ".png").ToList()
                : null;
        }

        private static byte[] Zip(List<string> entries)
        {
            MemoryStream stream = new MemoryStream();
            using (ZipArchive zip = new ZipArchive(stream, ZipArchiveMode.Create))
            {
                foreach (string entry in entries)
                {
                    using Stream target = zip.CreateEntry(entry).Open();
                    target.Write(entry.EndsWith(".wav") ? Wav : Png);
                }
            }
            return stream.ToArray();
        }

        // A tenth of a second of 16-bit mono PCM silence at 8 kHz.
        private static byte[] SilentWav()
        {
            const int Rate = 8000;
            const int DataSize = Rate / 10 * 2;
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write(Encoding.ASCII.GetBytes("RIFF"));
            writer.Write(36 + DataSize);
            writer.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
            writer.Write(16);
            writer.Write((short)1);
            writer.Write((short)1);
            writer.Write(Rate);
            writer.Write(Rate * 2);
            writer.Write((short)2);
            writer.Write((short)16);
            writer.Write(Encoding.ASCII.GetBytes("data"));
            writer.Write(DataSize);
            writer.Write(new byte[DataSize]);
            writer.Flush();
            return stream.ToArray();
        }
    }
}
