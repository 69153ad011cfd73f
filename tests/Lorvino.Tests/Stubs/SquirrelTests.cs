using System;
using System.Collections.Generic;
using Squirrel;
using Xunit;

namespace Lorvino.Tests.Stubs
{
    public class SquirrelTests
    {
        [Fact]
        public void EachSquirrelArgumentCallsItsHandler()
        {
            var calls = new List<string>();
            foreach (var argument in new[] { "--squirrel-install", "--squirrel-updated", "--squirrel-obsolete", "--squirrel-uninstall" })
            {
                SquirrelAwareApp.HandleEvents(
                    v => calls.Add("install " + v), v => calls.Add("updated " + v), v => calls.Add("obsolete " + v),
                    v => calls.Add("uninstall " + v), () => calls.Add("firstrun"), new[] { argument, "2.3.4" });
            }

            SquirrelAwareApp.HandleEvents(onFirstRun: () => calls.Add("firstrun"), arguments: new[] { "--squirrel-firstrun" });
            SquirrelAwareApp.HandleEvents(onFirstRun: () => calls.Add("firstrun"), arguments: new[] { "--other" });
            Assert.Equal(new[] { "install 2.3.4.0", "updated 2.3.4.0", "obsolete 2.3.4.0", "uninstall 2.3.4.0", "firstrun" }, calls);
        }
    }
}
