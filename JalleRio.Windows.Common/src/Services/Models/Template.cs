namespace JalleRio.Windows.Common.Services.Models
{
    /// <summary>
    /// A presentation template; Xml, Thumbnail and ThemeThumbnail are the names of its files.
    /// </summary>
    public class Template
    {
        public string TemplateId { get; set; }

        public string ThemeId { get; set; }

        /// <summary>
        /// Grows with each change of the template.
        /// </summary>
        public int Version { get; set; }

        public string Xml { get; set; }

        public string Thumbnail { get; set; }

        public string ThemeThumbnail { get; set; }
    }
}
