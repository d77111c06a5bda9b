// Stand-in for Unity's WWW (UnityEngine): reads local files and fetches http(s) only from this machine (localhost/127.0.0.1);
// any other host is answered from the web root folder (Engine.WebRoot): <root>/<host>/<path>. Completes on a later frame.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient _http = new HttpClient();

        readonly Task<(byte[] bytes, string error)> _task;
        readonly int _startFrame;
        byte[] _bytes;
        string _error;
        bool _done;
        Texture2D _texture;
        AssetBundle _assetBundle;

        public WWW(string url)
        {
            this.url = url;
            _startFrame = Time.frameCount;
            _task = Fetch(url);
            Engine.Updated += Poll;
        }

        public string url { get; }
        public bool isDone => _done;
        public float progress => _done ? 1f : 0f;
        public override bool keepWaiting => !_done;
        public string error => _done ? _error : null;
        public byte[] bytes => _done && _bytes != null ? _bytes : new byte[0];
        public string text => new StreamReader(new MemoryStream(bytes), Encoding.UTF8, true).ReadToEnd();

        // An image of the size its PNG header gives; other data gives Unity's 8x8 placeholder.
        public Texture2D texture
        {
            get
            {
                if (!_done || _error != null) return null;
                if (_texture == null)
                {
                    byte[] b = bytes;
                    bool png = b.Length >= 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G';
                    _texture = png ? new Texture2D(BigEndian(b, 16), BigEndian(b, 20)) : new Texture2D(8, 8);
                }
                return _texture;
            }
        }

        public AssetBundle assetBundle => !_done || _error != null ? null : _assetBundle ??= AssetBundle.FromBytes(bytes);

        public void Dispose() { Engine.Updated -= Poll; }

        void Poll()
        {
            if (Time.frameCount <= _startFrame || !_task.IsCompleted) return;
            Engine.Updated -= Poll;
            (_bytes, _error) = _task.Result;
            _done = true;
        }

        static int BigEndian(byte[] b, int i) => b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3];

        static Task<(byte[], string)> Fetch(string url)
        {
            if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri) || uri.IsFile)
            {
                string path = uri != null && uri.IsFile ? uri.LocalPath : url;
                try { return Task.FromResult<(byte[], string)>((File.ReadAllBytes(path), null)); }
                catch (Exception e) { return Task.FromResult<(byte[], string)>((null, "Cannot open file " + path + ": " + e.Message)); }
            }
            bool web = uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps;
            if (!web) return Task.FromResult<(byte[], string)>((null, "unreachable host"));
            if (uri.Host != "localhost" && uri.Host != "127.0.0.1")
            {
                string file = Path.Combine(Engine.WebRootFolder, uri.Host, Uri.UnescapeDataString(uri.AbsolutePath.TrimStart('/')));
                return Task.FromResult<(byte[], string)>(File.Exists(file) ? (File.ReadAllBytes(file), null) : (null, "404 Not Found"));
            }
            return Task.Run(async () =>
            {
                try
                {
                    using var response = await _http.GetAsync(uri);
                    byte[] body = await response.Content.ReadAsByteArrayAsync();
                    return response.IsSuccessStatusCode ? (body, (string)null) : (body, (int)response.StatusCode + " " + response.ReasonPhrase);
                }
                catch (Exception e) { return ((byte[])null, e.Message); }
            });
        }
    }
}
