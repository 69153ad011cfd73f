/*
 * Pairs a media entity with the path of its generated resource SWF. The constructor sets both
 * values once, and code outside the class can only read them.
 */
using JalleRio.Windows.Common.Models;

namespace Lorvino.Pitch.Models
{
    public class GeneratedResourceSwfMediaEntity
    {
        public GeneratedResourceSwfMediaEntity(MediaEntity mediaEntity, string generatedResourceSwfPath)
        {
            MediaEntity = mediaEntity;
            GeneratedResourceSwfPath = generatedResourceSwfPath;
        }

        public MediaEntity MediaEntity { get; private set; }
        public string GeneratedResourceSwfPath { get; private set; }
    }
}
