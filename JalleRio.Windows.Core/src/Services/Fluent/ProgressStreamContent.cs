using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Services.Models;

namespace JalleRio.Windows.Services.Fluent
{
    /// <summary>
    /// A request body read from a stream that reports how much of it was sent, in percent.
    /// </summary>
    public class ProgressStreamContent : HttpContent
    {
        private const int ChunkSize = 64 * 1024;

        private readonly Stream source;
        private readonly IObserver<UploadProgress> progressObserver;

        /// <param name="progressObserver">May be null.</param>
        public ProgressStreamContent(Stream source, IObserver<UploadProgress> progressObserver)
        {
            this.source = source;
            this.progressObserver = progressObserver;
        }

        protected override async Task SerializeToStreamAsync(Stream stream, TransportContext context)
        {
            var buffer = new byte[ChunkSize];
            var length = source.Length;
            long sent = 0;
            int read;
            while ((read = await source.ReadAsync(buffer, 0, buffer.Length).ConfigureAwait(false)) > 0)
            {
                await stream.WriteAsync(buffer, 0, read).ConfigureAwait(false);
                sent += read;
                progressObserver?.OnNext(new UploadProgress(length == 0 ? 100 : 100.0 * sent / length));
            }
        }

        protected override bool TryComputeLength(out long length)
        {
            length = source.Length;
            return true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                source.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
