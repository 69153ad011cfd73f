namespace JalleRio.Windows.Core.Models
{
    /// <summary>
    /// A piece of JavaScript the program runs in the editor's page, e.g.
    /// window['DesktopAPI'].triggerSave();.
    /// </summary>
    public class JavascriptCall
    {
        public string Code { get; set; }

        public override string ToString()
        {
            return Code;
        }
    }
}
