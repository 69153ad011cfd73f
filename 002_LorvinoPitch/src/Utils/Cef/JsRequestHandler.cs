/*
 * A CEF request handler that hands its JS resource handler to the base class and keeps it to
 * forward the editor view model.
 */
#region

using Lorvino.Pitch.Interfaces;
using Lorvino.Pitch.Utils.Cef.Interfaces;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Desktop.Utils.CEF.RequestHandling;

#endregion

namespace Lorvino.Pitch.Utils.Cef
{
    public class JsRequestHandler : BaseCefRequestHandler, IPdfExportRequestHandler
    {
        private readonly IJsResourceHandler jsResourceHandler;

        public JsRequestHandler(IJsResourceHandler jsResourceHandler) : base(jsResourceHandler)
        {
            this.jsResourceHandler = jsResourceHandler;
        }

        public void SetEditorViewModel(IPitchEditorViewModel editorViewModel)
        {
            // In JsResourceHandler this reaches only the inner loaders that accept a pitch editor
            // view model.
            jsResourceHandler.SetEditorViewModel(editorViewModel);
        }
    }
}
