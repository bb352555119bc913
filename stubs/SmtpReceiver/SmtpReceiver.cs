// Stand-in for the mail server the app sends the forgotten password through: an SMTP receiver
// on 127.0.0.1 that speaks STARTTLS with a certificate of its own and stores each message it
// receives as a .eml file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace StandIn
{
    public sealed class SmtpReceiver : IDisposable
    {
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly string folder;
        private readonly CancellationTokenSource stop = new CancellationTokenSource();

        public SmtpReceiver(string folder)
        {
            this.folder = folder;
            Directory.CreateDirectory(folder);
            using (var key = RSA.Create(2048))
            {
                var request = new CertificateRequest("CN=127.0.0.1", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                using (var cert = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(30)))
                    Certificate = X509CertificateLoader.LoadPkcs12(cert.Export(X509ContentType.Pfx), null);
            }
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Task.Run(Accept);
        }

        public int Port { get; }

        /// <summary>The receiver's certificate, which the device trusts.</summary>
        public X509Certificate2 Certificate { get; }

        /// <summary>The stored messages, oldest first.</summary>
        public IReadOnlyList<string> Messages
        {
            get
            {
                var files = Directory.GetFiles(folder, "*.eml");
                Array.Sort(files);
                return Array.ConvertAll(files, File.ReadAllText);
            }
        }

        private async Task Accept()
        {
            while (!stop.IsCancellationRequested)
            {
                TcpClient client;
                try { client = await listener.AcceptTcpClientAsync(stop.Token); }
                catch { return; }
                _ = Task.Run(() => Serve(client));
            }
        }

        private async Task Serve(TcpClient client)
        {
            using (client)
            {
                Stream stream = client.GetStream();
                var reader = new StreamReader(stream, Encoding.ASCII);
                var writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
                await writer.WriteLineAsync("220 127.0.0.1 ready");
                var data = new StringBuilder();
                string line;
                while ((line = await reader.ReadLineAsync()) != null)
                {
                    // Any verb other than EHLO, HELO, STARTTLS, DATA and QUIT gets "250 ok" in
                    // this stub, so unknown commands are accepted, unlike an SMTP server, which
                    // refuses an unrecognised command with 500.
                    var verb = line.Split(' ')[0].ToUpperInvariant();
                    if (verb == "EHLO" || verb == "HELO")
                        await writer.WriteLineAsync(stream is SslStream ? "250 127.0.0.1" : "250-127.0.0.1\r\n250 STARTTLS");
                    else if (verb == "STARTTLS")
                    {
                        await writer.WriteLineAsync("220 go ahead");
                        var ssl = new SslStream(stream);
                        await ssl.AuthenticateAsServerAsync(Certificate);
                        stream = ssl;
                        reader = new StreamReader(stream, Encoding.ASCII);
                        writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
                    }
                    else if (verb == "DATA")
                    {
                        await writer.WriteLineAsync("354 end with .");
                        data.Clear();
                        while ((line = await reader.ReadLineAsync()) != null && line != ".")
                            data.AppendLine(line.StartsWith("..") ? line.Substring(1) : line);
                        File.WriteAllText(Path.Combine(folder, DateTime.Now.ToString("yyyyMMddHHmmssfff") + ".eml"), data.ToString());
                        await writer.WriteLineAsync("250 stored");
                    }
                    else if (verb == "QUIT")
                    {
                        await writer.WriteLineAsync("221 bye");
                        return;
                    }
                    else
                        await writer.WriteLineAsync("250 ok");
                }
            }
        }

        public void Dispose()
        {
            stop.Cancel();
            listener.Stop();
        }
    }
}
