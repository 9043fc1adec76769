using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace DorveDex
{
    /// <summary>
    /// The link to the image editor's plug-in that started the program. The plug-in starts it with
    /// "-host &lt;port&gt;": the editor answers on that port of 127.0.0.1, one request a
    /// connection: the program sends a line, the editor answers with lines and closes the
    /// connection.
    /// <list type="bullet">
    /// <item>"REGISTER &lt;process id&gt;": the program is up; answer "OK".</item>
    /// <item>"SAVED": answer "1" when every open document is saved in its file, else "0".</item>
    /// <item>"DOCUMENTS": a line "name&lt;tab&gt;path" for each open document.</item>
    /// </list>
    /// </summary>
    public class AutomationClientHandler
    {
        /// <summary>
        /// The command-line switch that names the editor's port.
        /// </summary>
        public const string HostSwitch = "-host";

        private readonly int port;

        /// <summary>
        /// A document open in the image editor.
        /// </summary>
        public class DocumentInfo
        {
            public string Name;
            public string Path;
        }

        public AutomationClientHandler(int port)
        {
            this.port = port;
        }

        /// <summary>
        /// Tells the plug-in that the program is up.
        /// </summary>
        public void RegisterWithPlugin()
        {
            Ask("REGISTER " + Process.GetCurrentProcess().Id);
        }

        public bool CheckAllDocumentsSaved()
        {
            List<string> answer = Ask("SAVED");
            return answer.Count > 0 && answer[0] == "1";
        }

        public List<DocumentInfo> GetOpenedDocuments()
        {
            List<DocumentInfo> documents = new List<DocumentInfo>();
            foreach (string line in Ask("DOCUMENTS"))
            {
                string[] parts = line.Split('\t');
                if (parts.Length == 2)
                    documents.Add(new DocumentInfo { Name = parts[0], Path = parts[1] });
            }
            return documents;
        }

        private List<string> Ask(string request)
        {
            List<string> lines = new List<string>();
            using (TcpClient client = new TcpClient())
            {
                client.Connect(IPAddress.Loopback, port);
                using (NetworkStream stream = client.GetStream())
                {
                    byte[] bytes = Encoding.UTF8.GetBytes(request + "\n");
                    stream.Write(bytes, 0, bytes.Length);
                    StreamReader reader = new StreamReader(stream, Encoding.UTF8);
                    string line;
                    while ((line = reader.ReadLine()) != null)
                        lines.Add(line);
                }
            }
            return lines;
        }
    }
}
