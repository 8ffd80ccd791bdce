// Stand-in for the game's update portal (https://game-portal.example/Update), a server that can't be
// had here. It publishes one folder on 127.0.0.1 the way the launcher reads it: /Update/manifest.json,
// /Update/manifest.sig (RSA SHA-256 over the manifest's exact bytes, signed with the stand-in key
// portal-key.xml beside it) and /Update/Files/<path>.
// Usage: mono IxneMexPortal.exe <folder> <port>
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;

namespace IxneMex.Portal
{
    public sealed class UpdatePortal : IDisposable
    {
        public const string Version = "1.0.0";

        private readonly HttpListener listener = new HttpListener();
        private readonly string folder;

        public UpdatePortal(string folder, int port)
        {
            this.folder = Path.GetFullPath(folder);
            Publish(BuildManifest(this.folder), File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "portal-key.xml")));
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/Update/");
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public byte[] Manifest { get; private set; }

        public string Signature { get; private set; }

        /// <summary>
        /// Serves these manifest bytes from now on, signed with the given private key.
        /// </summary>
        public void Publish(byte[] manifest, string privateKeyXml)
        {
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
            {
                rsa.PersistKeyInCsp = false;
                rsa.FromXmlString(privateKeyXml);
                Signature = Convert.ToBase64String(rsa.SignData(manifest, CryptoConfig.MapNameToOID("SHA256")));
            }
            Manifest = manifest;
        }

        private static byte[] BuildManifest(string folder)
        {
            string root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            List<object> files = new List<object>();
            foreach (string file in Directory.GetFiles(root, "*", SearchOption.AllDirectories).OrderBy(x => x, StringComparer.Ordinal))
            {
                using (FileStream stream = File.OpenRead(file))
                using (SHA256 sha256 = SHA256.Create())
                {
                    string hash = BitConverter.ToString(sha256.ComputeHash(stream)).Replace("-", String.Empty);
                    files.Add(new { Path = file.Substring(root.Length + 1).Replace('\\', '/'), Size = stream.Length, Sha256 = hash });
                }
            }
            object manifest = new { Version = Version, GeneratedAt = DateTime.UtcNow.ToString("o"), Files = files };
            return new UTF8Encoding(false).GetBytes(new JavaScriptSerializer().Serialize(manifest));
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                try
                {
                    Answer(listener.GetContext());
                }
                catch (Exception)
                {
                    // A closed listener ends the loop; a client that went away ends only its request.
                }
            }
        }

        private void Answer(HttpListenerContext context)
        {
            string path = Uri.UnescapeDataString(context.Request.Url.AbsolutePath);
            string file = path.StartsWith("/Update/Files/") ? Path.Combine(folder, path.Substring("/Update/Files/".Length)) : null;
            byte[] body = path == "/Update/manifest.json" ? Manifest
                : path == "/Update/manifest.sig" ? Encoding.ASCII.GetBytes(Signature)
                : file != null && File.Exists(file) ? File.ReadAllBytes(file) : null;
            context.Response.StatusCode = body == null ? 404 : 200;
            if (body != null) context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        public void Dispose()
        {
            // Under Mono, Close alone leaves IsListening true, and Serve would go on looping.
            listener.Stop();
            listener.Close();
        }

        private static void Main(string[] args)
        {
            new UpdatePortal(args[0], int.Parse(args[1]));
            Console.WriteLine("Portal de prueba en http://127.0.0.1:" + args[1] + "/Update/ publicando " + Path.GetFullPath(args[0]));
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
