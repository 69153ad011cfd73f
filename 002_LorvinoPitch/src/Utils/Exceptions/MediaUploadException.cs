/*
 * Exception that carries the MediaError of a failed media upload and sets no message of its own.
 */
using System;
using Lorvino.Pitch.Utils.Cef.Generated;

namespace Lorvino.Pitch.Utils.Exceptions
{
    public class MediaUploadException : Exception
    {
        public MediaError MediaError { get; set; }

        public MediaUploadException(MediaError error)
        {
            this.MediaError = error;
        }
    }
}
