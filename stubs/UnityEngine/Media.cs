// Stand-in for the Unity engine: textures, sprites, sounds and asset bundles. An asset bundle file is a zip
// whose entries are its assets by name: <name>.png loads as a Texture2D, <name>.wav as an AudioClip. Nothing is
// drawn or played; the objects keep what they were made of.
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public class Texture2D : Object
    {
        private readonly byte[] png;

        internal Texture2D(string name, byte[] png)
        {
            this.name = name;
            this.png = png;
            width = png[16] << 24 | png[17] << 16 | png[18] << 8 | png[19];
            height = png[20] << 24 | png[21] << 16 | png[22] << 8 | png[23];
        }

        public int width { get; private set; }

        public int height { get; private set; }

        public byte[] EncodeToPNG()
        {
            return (byte[])png.Clone();
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, name = texture.name };
        }
    }

    public class AudioClip : Object
    {
        internal readonly byte[] wav;

        internal AudioClip(string name, byte[] wav)
        {
            this.name = name;
            this.wav = wav;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        /// <summary>
        /// playOnAwake is never acted on and isPlaying stays true until Pause or Stop, unlike
        /// Unity, which plays on awake and clears isPlaying when a clip ends.
        /// </summary>
        public bool playOnAwake = true;

        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = clip != null;
        }

        public void Pause()
        {
            isPlaying = false;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public class AssetBundle : Object
    {
        private ZipArchive zip;

        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            return new AssetBundle { name = Path.GetFileName(path), zip = ZipFile.OpenRead(path) };
        }

        public Object LoadAsset(string name)
        {
            ZipArchiveEntry png = zip.GetEntry(name + ".png"), wav = zip.GetEntry(name + ".wav");
            if (png != null) return new Texture2D(name, Read(png));
            if (wav != null) return new AudioClip(name, Read(wav));
            return null;
        }

        /// <summary>
        /// The argument is ignored and loaded assets stay alive, unlike Unity, where true destroys
        /// them.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            zip.Dispose();
            destroyed = true;
        }

        private static byte[] Read(ZipArchiveEntry entry)
        {
            using (Stream stream = entry.Open())
            using (MemoryStream memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return memory.ToArray();
            }
        }
    }
}
