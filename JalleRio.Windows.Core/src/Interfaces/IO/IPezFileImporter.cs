using System.Threading.Tasks;

namespace JalleRio.Windows.Core.Interfaces.IO
{
    public interface IPezFileImporter : IFunctionality
    {
        /// <summary>Asks for a .pez file and imports it.</summary>
        Task Import();

        Task ImportDroppedPezFile(string pezFilePath);
    }
}
