// Stand-in for Unity's WWW (UnityEngine): fetches with HttpClient in the background; UNITY_WWW_HOSTS (name=host:port;...) redirects host names.
using System;
using System.Net.Http;
using System.Threading.Tasks;
namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient();
        readonly Task<byte[]> task;
        public WWW(string url)
        {
            task = client.GetByteArrayAsync(Redirect(url));
        }
        static string Redirect(string url)
        {
            var b = new UriBuilder(url);
            foreach (var entry in (Environment.GetEnvironmentVariable("UNITY_WWW_HOSTS") ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries))
            {
                string[] kv = entry.Split('=', 2);
                if (kv.Length < 2 || !string.Equals(kv[0].Trim(), b.Host, StringComparison.OrdinalIgnoreCase)) continue;
                string[] hp = kv[1].Trim().Split(':');
                b.Host = hp[0]; if (hp.Length > 1) b.Port = int.Parse(hp[1]);
                break;
            }
            return b.Uri.ToString();
        }
        public bool isDone => task.IsCompleted;
        public override bool keepWaiting => !isDone;
        public byte[] bytes => task.IsCompletedSuccessfully ? task.Result : new byte[0];
        public string text => System.Text.Encoding.UTF8.GetString(bytes);
        /// <summary>
        /// Does nothing here, while Unity's Dispose aborts a request still running and frees it.
        /// </summary>
        public void Dispose() { }
    }
}
