// Stand-in for the engine's WWWForm: the fields and binary parts of a form POST, sent as multipart/form-data.
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class WWWForm
    {
        List<string> m_names = new List<string>();
        List<byte[]> m_values = new List<byte[]>();
        List<string> m_fileNames = new List<string>();  // null for a text field
        internal readonly string m_boundary = "----StandInFormBoundary" + System.Guid.NewGuid().ToString("N");

        public void AddField(string fieldName, string value)
        {
            m_names.Add(fieldName);
            m_values.Add(Encoding.UTF8.GetBytes(value));
            m_fileNames.Add(null);
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, i.ToString());
        }

        public void AddBinaryData(string fieldName, byte[] contents)
        {
            m_names.Add(fieldName);
            m_values.Add(contents);
            m_fileNames.Add(fieldName + ".dat");
        }

        // The request body; its content type is multipart/form-data; boundary=m_boundary.
        internal byte[] Body()
        {
            // Unlike the engine, which sends application/x-www-form-urlencoded when no binary part
            // was added, this always builds a multipart/form-data body, even for a form of text
            // fields only.
            MemoryStream body = new MemoryStream();
            for (int i = 0; i < m_names.Count; i++)
            {
                string head = "--" + m_boundary + "\r\nContent-Disposition: form-data; name=\"" + m_names[i] + "\"";
                if (m_fileNames[i] == null)
                    head += "\r\nContent-Type: text/plain; charset=utf-8\r\n\r\n";
                else
                    head += "; filename=\"" + m_fileNames[i] + "\"\r\nContent-Type: application/octet-stream\r\n\r\n";
                Write(body, head);
                body.Write(m_values[i], 0, m_values[i].Length);
                Write(body, "\r\n");
            }
            Write(body, "--" + m_boundary + "--\r\n");
            return body.ToArray();
        }

        static void Write(MemoryStream stream, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}
