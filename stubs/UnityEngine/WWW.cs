// Stand-in for the engine's WWW: real HTTP on a background task, to the GAME_SERVER_URL address (no setting: nothing is sent).
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW
    {
        static readonly HttpClient s_client = new HttpClient();

        volatile bool m_done;
        Task m_task;
        int m_waitedFrame = -1;
        string m_error;
        byte[] m_bytes = new byte[0];

        public WWW(string url)
        {
            Start(url, null);
        }

        public WWW(string url, WWWForm form)
        {
            Start(url, form);
        }

        // In the engine's player a frame lasts about 1/60 s of real time, so a request to this machine
        // ends within a frame or two; frames here run faster than that, so a running request is given
        // that time (once per frame) before isDone answers.
        public bool isDone
        {
            get
            {
                if (!m_done && m_task != null && m_waitedFrame != Time.frameCount)
                {
                    m_waitedFrame = Time.frameCount;
                    m_task.Wait(TimeSpan.FromSeconds(1.0 / 60));
                }
                return m_done;
            }
        }
        public float progress { get { return m_done ? 1f : 0f; } }
        public string error { get { return m_error; } }
        public byte[] bytes { get { return m_bytes; } }
        public int size { get { return m_bytes.Length; } }
        public string text { get { return Encoding.UTF8.GetString(m_bytes); } }

        void Start(string url, WWWForm form)
        {
            string server = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
            if (string.IsNullOrEmpty(server))
            {
                m_error = "no network";
                m_done = true;
                return;
            }
            string target = server.TrimEnd('/') + new Uri(url).PathAndQuery;
            HttpRequestMessage request = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, target);
            if (form != null)
            {
                request.Content = new ByteArrayContent(form.Body());
                request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse("multipart/form-data; boundary=" + form.m_boundary);
            }
            m_task = Task.Run(async () =>
            {
                try
                {
                    using (HttpResponseMessage response = await s_client.SendAsync(request))
                    {
                        m_bytes = await response.Content.ReadAsByteArrayAsync();
                        if (!response.IsSuccessStatusCode)
                            m_error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
                catch (Exception e)
                {
                    m_error = e.Message;
                }
                m_done = true;
            });
        }
    }
}
