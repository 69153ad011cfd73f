using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Pdom;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Utils.Platform;

namespace JalleRio.Windows.Core.Utils.Pdom
{
    /// <summary>
    /// Reads and rewrites presentation XML. What it relies on, anywhere under the root element:
    /// each asset element, &lt;asset kind="image|video|pdf|external" id="online asset id" url="…"/&gt;,
    /// a video with thumbnail="url", a PDF with pages="1,3" (1-based), any other kind being Unknown;
    /// and a &lt;font file="name.woff"/&gt; for each font file the presentation uses.
    /// The content hash is the SHA-1 (lower-case hex) of the whole XML text, as the server keeps it.
    /// </summary>
    public class PdomServiceProvider : IPdomServiceProvider
    {
        public const string AssetElement = "asset";
        public const string FontElement = "font";
        public const string PortableMediaFolder = "repo/";

        private readonly IMediaManager mediaManager;

        public PdomServiceProvider(IMediaManager mediaManager)
        {
            this.mediaManager = mediaManager;
        }

        public PdomObject ParseXml(string lorvinoXml)
        {
            var document = TryLoad(lorvinoXml);
            if (document == null)
            {
                return null;
            }

            return new PdomObject
            {
                PitchContentHash = HashProvider.Sha1Hex(lorvinoXml),
                MediaAssets = Assets(document).Select(ToMediaAsset).ToArray(),
                FontFileNames = document.Descendants(FontElement)
                    .Select(font => (string)font.Attribute("file"))
                    .Where(name => !string.IsNullOrEmpty(name))
                    .Distinct(StringComparer.OrdinalIgnoreCase)
                    .ToArray()
            };
        }

        /// <summary>
        /// Assets whose url is a key get the uploaded url and, when it has one, the uploaded id.
        /// The XML is returned as it was when no asset matches.
        /// </summary>
        public ConvertedXmlResult UpdateUploadedMediaEntities(string lorvinoXml, IDictionary<string, UploadMediaEntity> uploadedMediaEntities)
        {
            return Rewrite(lorvinoXml, asset =>
            {
                var url = (string)asset.Attribute("url");
                if (url == null || !uploadedMediaEntities.TryGetValue(url, out var uploaded) || uploaded?.Url == null)
                {
                    return false;
                }

                asset.SetAttributeValue("url", uploaded.Url);
                if (uploaded.ResourceId != null)
                {
                    asset.SetAttributeValue("id", uploaded.ResourceId);
                }

                return true;
            });
        }

        /// <summary>
        /// Every image and video asset also names its file in the portable package
        /// (file="repo/&lt;media file name&gt;", where the portable file creator copies it);
        /// the online url stays, as the package's files are found through it. PDF pages are
        /// found by the player in the package's swf folder, external assets stay online.
        /// </summary>
        public ConvertedXmlResult ConvertPitchXmlToPortableCompatibleVersion(string lorvinoXml)
        {
            return Rewrite(lorvinoXml, asset =>
            {
                var kind = ToKind((string)asset.Attribute("kind"));
                var url = (string)asset.Attribute("url");
                var entity = (kind == MediaAssetKind.Image || kind == MediaAssetKind.Video) && url != null
                    ? mediaManager.CreateMediaEntity(url)
                    : null;
                if (entity == null)
                {
                    return false;
                }

                asset.SetAttributeValue("file", PortableMediaFolder + entity.FileName);
                return true;
            });
        }

        private static ConvertedXmlResult Rewrite(string lorvinoXml, Func<XElement, bool> rewriteAsset)
        {
            var document = TryLoad(lorvinoXml);
            if (document == null)
            {
                return new ConvertedXmlResult { Xml = lorvinoXml, IsPdomConversionError = true };
            }

            var changed = Assets(document).ToList().Aggregate(false, (any, asset) => rewriteAsset(asset) | any);
            var xml = changed ? Serialize(document) : lorvinoXml;
            return new ConvertedXmlResult { Xml = xml, Hash = HashProvider.Sha1Hex(xml) };
        }

        private static IEnumerable<XElement> Assets(XDocument document)
        {
            return document.Descendants(AssetElement);
        }

        private static MediaAsset ToMediaAsset(XElement element)
        {
            var kind = ToKind((string)element.Attribute("kind"));
            MediaAsset asset;
            switch (kind)
            {
                case MediaAssetKind.Video:
                    asset = new VideoMediaAsset { OnlineThumbnailUrl = (string)element.Attribute("thumbnail") };
                    break;
                case MediaAssetKind.Pdf:
                    asset = new PdfMediaAsset { PageNumbers = ToPageNumbers((string)element.Attribute("pages")) };
                    break;
                default:
                    asset = new MediaAsset();
                    break;
            }

            asset.Kind = kind;
            asset.OnlineAssetId = (string)element.Attribute("id");
            asset.OnlineAssetUrl = (string)element.Attribute("url");
            return asset;
        }

        private static MediaAssetKind ToKind(string kind)
        {
            switch (kind?.ToLowerInvariant())
            {
                case "image": return MediaAssetKind.Image;
                case "video": return MediaAssetKind.Video;
                case "pdf": return MediaAssetKind.Pdf;
                case "external": return MediaAssetKind.ExternalAsset;
                default: return MediaAssetKind.Unknown;
            }
        }

        private static List<int> ToPageNumbers(string pages)
        {
            return (pages ?? string.Empty)
                .Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(page => int.TryParse(page, out var number) ? number : 0)
                .Where(number => number > 0)
                .ToList();
        }

        private static XDocument TryLoad(string xml)
        {
            if (string.IsNullOrWhiteSpace(xml))
            {
                return null;
            }

            try
            {
                return XDocument.Parse(xml, LoadOptions.PreserveWhitespace);
            }
            catch (XmlException)
            {
                return null;
            }
        }

        private static string Serialize(XDocument document)
        {
            var body = document.Root.ToString(SaveOptions.DisableFormatting);
            return document.Declaration == null ? body : document.Declaration + body;
        }
    }
}
