using System;
using System.Threading.Tasks;
using JalleRio.Windows.Desktop.Utils.App;
using Xunit;

namespace Lorvino.Tests.Desktop
{
    public class SingleInstanceTests
    {
        [Fact]
        public void ALaterLaunchHandsItsStringToTheRunningInstanceAndDoesNotStart()
        {
            var uniqueId = Guid.NewGuid().ToString();
            var received = new TaskCompletionSource<string>();

            using (SingleInstance.StringDataReceived.Subscribe(data => received.TrySetResult(data)))
            using (var first = new SingleInstance(uniqueId, "Lorvino Test"))
            {
                Assert.True(first.CheckAndNotify());

                using (var second = new SingleInstance(uniqueId, "Lorvino Test"))
                {
                    Assert.False(second.CheckAndNotify());
                    Assert.True(second.SendStringDataToRunningInstance("lorvino://open/abc/objectId"));
                }

                Assert.True(received.Task.Wait(TimeSpan.FromSeconds(10)));
                Assert.Equal("lorvino://open/abc/objectId", received.Task.Result);
            }

            using (var afterExit = new SingleInstance(uniqueId, "Lorvino Test"))
            {
                Assert.True(afterExit.CheckAndNotify());
            }
        }

        [Fact]
        public void WithoutARunningInstanceNothingIsHandedOver()
        {
            using (var instance = new SingleInstance(Guid.NewGuid().ToString(), "Lorvino Test"))
            {
                Assert.False(instance.SendStringDataToRunningInstance("lorvino://open/abc"));
            }
        }
    }
}
