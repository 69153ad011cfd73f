using JalleRio.Windows.Desktop.Utils.App;
using Xunit;

namespace Lorvino.Tests.Desktop
{
    public class ArgumentParserBaseTests
    {
        [Fact]
        public void ReadsTheFrameworkSwitchesInAnyCaseAndPrefix()
        {
            var parser = new ArgumentParserBase();

            Assert.True(parser.Parse(new[] { "lorvino://open/abc", "--Bring-To-Front", "/acceptance-test" }));

            Assert.True(parser.BringToFrontAfterStart);
            Assert.True(parser.StartedByAcceptanceTest);
            Assert.True(ArgumentParserBase.IsBringToFrontAfterStartArgument("-bring-to-front"));
            Assert.False(ArgumentParserBase.IsBringToFrontAfterStartArgument("--bring-to-front-later"));
            Assert.False(ArgumentParserBase.IsBringToFrontAfterStartArgument(null));
        }

        [Fact]
        public void WithoutSwitchesNothingIsSetAndWithoutArgumentsParsingFails()
        {
            var parser = new ArgumentParserBase();

            Assert.True(parser.Parse(new[] { "--remote-debugging-port=9222" }));
            Assert.False(parser.BringToFrontAfterStart);
            Assert.False(parser.StartedByAcceptanceTest);

            Assert.True(parser.Parse(new string[0]));
            Assert.False(parser.Parse(null));
        }
    }
}
