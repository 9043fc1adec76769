// Stand-in for the image editor (and its plug-in) that starts DorveDex and hands it the documents
// open in the editor; the editor can't run here. It takes the open documents as file paths on its
// command line, listens on a free port of 127.0.0.1, prints "port <n>", and, with --start <program>,
// starts the program with "-host <n>" and ends when the program ends (otherwise it serves until it
// is stopped). It answers AutomationClientHandler's requests, one a connection: "REGISTER <id>"
// with "OK", "SAVED" with "1" when every document's file exists ("0" otherwise: a document never
// saved has no file), "DOCUMENTS" with a line "name<tab>path" for each document.
//   mono ImageEditorHost.exe [--start DorveDex.exe] photo1.jpg photo2.jpg ...
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace ImageEditorHost
{
    static class Program
    {
        static int Main(string[] args)
        {
            string program = null;
            List<string> documents = new List<string>();
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--start" && i + 1 < args.Length)
                    program = args[++i];
                else
                    documents.Add(Path.GetFullPath(args[i]));
            }

            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Console.WriteLine("port {0}", port);

            Thread server = new Thread(() => Serve(listener, documents));
            server.IsBackground = true;
            server.Start();

            if (program == null)
            {
                server.Join();
                return 0;
            }
            ProcessStartInfo start = new ProcessStartInfo(program, "-host " + port);
            start.UseShellExecute = false;
            using (Process process = Process.Start(start))
            {
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        private static void Serve(TcpListener listener, List<string> documents)
        {
            while (true)
            {
                using (TcpClient client = listener.AcceptTcpClient())
                using (NetworkStream stream = client.GetStream())
                {
                    string request = new StreamReader(stream, Encoding.UTF8).ReadLine() ?? "";
                    Console.WriteLine(request);
                    StringBuilder answer = new StringBuilder();
                    if (request.StartsWith("REGISTER "))
                        answer.Append("OK\n");
                    else if (request == "SAVED")
                        answer.Append(documents.TrueForAll(File.Exists) ? "1\n" : "0\n");
                    else if (request == "DOCUMENTS")
                        foreach (string document in documents)
                            answer.AppendFormat("{0}\t{1}\n", Path.GetFileName(document), document);
                    byte[] bytes = Encoding.UTF8.GetBytes(answer.ToString());
                    stream.Write(bytes, 0, bytes.Length);
                }
            }
        }
    }
}
