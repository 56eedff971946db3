// Stand-in for the Unity engine's WWW (headless): loads file:// and http:// URLs; a coroutine waits on it.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW
    {
        readonly Task m_task;
        byte[] m_bytes = new byte[0];

        public WWW(string url)
        {
            m_task = Task.Run(async () =>
            {
                try
                {
                    if (url.StartsWith("file://"))
                    {
                        m_bytes = File.ReadAllBytes(new Uri(url).LocalPath);
                        return;
                    }
                    using (var client = new HttpClient())
                    using (HttpResponseMessage response = await client.GetAsync(url))
                    {
                        m_bytes = await response.Content.ReadAsByteArrayAsync();
                        if (!response.IsSuccessStatusCode)
                        {
                            error = (int)response.StatusCode + " " + response.ReasonPhrase;
                        }
                    }
                }
                catch (Exception e)
                {
                    error = e.Message;
                }
            });
        }

        public string error { get; private set; }

        public byte[] bytes
        {
            get { Wait(); return m_bytes; }
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(bytes); }
        }

        public Texture2D texture
        {
            get
            {
                var t = new Texture2D(2, 2);
                // LoadImage does nothing in this stub, so the texture stays blank, whereas Unity's
                // holds the decoded picture.
                t.LoadImage(bytes);
                return t;
            }
        }

        internal void Wait()
        {
            if (!m_task.Wait(TimeSpan.FromSeconds(10)))
            {
                error = "timeout";
            }
        }
    }
}
