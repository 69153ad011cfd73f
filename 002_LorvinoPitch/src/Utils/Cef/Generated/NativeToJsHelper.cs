/*
 * Builds JavaScript calls to window.DesktopAPI, JSON-serializing each argument and joining them
 * with commas; for example createJsCall("m", "Hi", 2) yields window['DesktopAPI'].m("Hi", 2); and
 * no arguments yield m();
 */
using System.Linq;
using Newtonsoft.Json;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.Models;

namespace Lorvino.Pitch.Utils.Cef.Generated
{
    public class NativeToJsHelper
    {
        public static JavascriptCall createJsCall(string method, params object[] args)
        {
            return new JavascriptCall {Code = buildJsCode(method, args)};
        }

        private static string buildJsCode(string method, params object[] args)
        {
            return string.Format("window['DesktopAPI'].{0}({1});", method, string.Join(", ", args.Select(serializeArg)));
        }

        private static string serializeArg(object arg)
        {
            return JsonConvert.SerializeObject(arg);
        }
    }
}
