using System;
using Squirrel;
using Xunit;

namespace Lorvino.Tests.Stubs
{
    public class SquirrelTests
    {
        [Fact]
        public void SquirrelArgumentsCallTheirHandlerWithTheVersion()
        {
            Version updated = null;
            var firstRun = false;
            SquirrelAwareApp.HandleEvents(onAppUpdate: v => updated = v, arguments: new[] { "--squirrel-updated", "2.3.4" });
            SquirrelAwareApp.HandleEvents(onFirstRun: () => firstRun = true, arguments: new[] { "--squirrel-firstrun" });
            Assert.Equal(new Version(2, 3, 4, 0), updated);
            Assert.True(firstRun);
        }
    }
}
