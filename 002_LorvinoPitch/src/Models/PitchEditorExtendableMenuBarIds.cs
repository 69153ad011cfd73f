/*
 * Menu bar ids; serializers that honor EnumMember read and write FileMenu as fileMenu.
 */
using System.Runtime.Serialization;

namespace Lorvino.Pitch.Models
{
    public enum PitchEditorExtendableMenuBarIds
    {
        [EnumMember(Value = "fileMenu")]
        FileMenu
    }
}
