/*
 * Template asset kinds; MainAsset is an alias of Xml, and both equal 0.
 */
namespace Lorvino.Pitch.Models.Enums
{
    public enum TemplateAssetType
    {
        Xml,
        Thumbnail,
        PreviewXml,
        ThemeThumbnail,
        Media,
        MainAsset = Xml
    }
}
