/*
 * Plain, settable description of a template asset: its online URL, local path, name and asset
 * type.
 */
using System.IO;
using Lorvino.Pitch.Models.Enums;

namespace Lorvino.Pitch.Models
{
    public class TemplateAssetInfo
    {
        public string OnlineUrl { get; set; }

        public string Path { get; set; }

        public string Name { get; set; }

        public TemplateAssetType AssetType { get; set; }
    }
}
