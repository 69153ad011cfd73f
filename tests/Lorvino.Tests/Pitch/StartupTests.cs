/*
 * Checks the pieces of program startup one by one. PitchArgumentParser splits the command line
 * into its own switches and a remainder for CEF. PitchSingleInstance lets a second launch pass its
 * scheme link to the first through SingleInstance.StringDataReceived. PitchAppScheme opens stored
 * descriptors by oid from a scheme link, and it also writes its handler under the current user's
 * registry classes. PitchCrashReporting writes a JSON report line. The scheme tests take their
 * services from ContainerTests.BuildContainer, and the opening test creates and then deletes its
 * own account and stored descriptor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Caliburn.Micro;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Desktop.Utils.App;
using Lorvino.Pitch.Utils.App;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Lorvino.Tests.Pitch
{
    /// <summary>
    /// Program.Main's pieces: the switches, the single instance, the lorvino: scheme, crash
    /// reports.
    /// </summary>
    public class StartupTests
    {
        [Fact]
        public void EachSwitchIsReadAndTheRestGoesToCef()
        {
            var parser = new PitchArgumentParser();

            // The upper-case scheme prefix and the mixed-case --Bring-To-Front are both
            // recognised, so matching these ignores case.
            Assert.True(parser.Parse(new[] { "LORVINO://open/abc/obj", "additionalEditorFeatureList=a,b", "--remote-debugging-port=9222",
                "--user-data-dir=/tmp/cef", "--Bring-To-Front", "--register-bluetooth-permissions" }));

            Assert.True(parser.HasSchemeArgument);
            Assert.Equal("LORVINO://open/abc/obj", parser.LorvinoSchemeUrl);
            // The feature switch's value is split on commas, giving two entries.
            Assert.Equal(new[] { "a", "b" }, parser.AdditionalEditorFeatureList);
            Assert.Equal(9222, parser.RemoteDebuggingPort);
            Assert.Equal("/tmp/cef", parser.UserDataDir);
            Assert.True(parser.BringToFrontAfterStart);
            Assert.True(parser.IsBluetoothPermissionsRegistrationNeeded);
            // Only the three -- switches reach CEF, in their original order. The scheme URL, the
            // feature list and --Bring-To-Front are consumed. --register-bluetooth-permissions
            // both sets its flag and is passed on.
            Assert.Equal(new[] { "--remote-debugging-port=9222", "--user-data-dir=/tmp/cef", "--register-bluetooth-permissions" }, parser.CefArguments);

            // A port that is no number and a folder with '=' in it are ignored.
            var odd = new PitchArgumentParser();
            // Parse still returns true here. A malformed value leaves its property at the default
            // instead of failing the whole parse.
            Assert.True(odd.Parse(new[] { "--remote-debugging-port=x", "--user-data-dir=a=b" }));
            Assert.Equal(0, odd.RemoteDebuggingPort);
            Assert.Null(odd.UserDataDir);
        }

        [Fact]
        public void WithoutArgumentsNothingIsSet()
        {
            var parser = new PitchArgumentParser();

            // An empty array is a successful parse with every default. Only a null array makes
            // Parse return false, as the last assert shows.
            Assert.True(parser.Parse(new string[0]));
            Assert.False(parser.HasSchemeArgument || parser.BringToFrontAfterStart || parser.IsBluetoothPermissionsRegistrationNeeded);
            Assert.Null(parser.AdditionalEditorFeatureList);
            Assert.Equal(0, parser.RemoteDebuggingPort);
            Assert.Null(parser.UserDataDir);
            // CefArguments is an empty collection, not null, when nothing is passed through.
            Assert.Empty(parser.CefArguments);
            Assert.False(new PitchArgumentParser().Parse(null));
        }

        [Fact]
        public async Task ASecondLaunchHandsItsLinkToTheFirstAndDoesNotStart()
        {
            // A fresh GUID names the instance, so earlier or parallel runs cannot collide with
            // this one.
            var uniqueId = Guid.NewGuid().ToString();
            // The task completes with the first string that arrives; TrySetResult ignores any
            // later ones.
            var received = new TaskCompletionSource<string>();
            var firstArguments = new PitchArgumentParser();
            firstArguments.Parse(new[] { "lorvino://open/first" });
            var secondArguments = new PitchArgumentParser();
            secondArguments.Parse(new[] { "lorvino://open/abc/obj" });

            // The handler is subscribed before either instance exists, so the handoff cannot be
            // missed, and disposing it at the end detaches it from the shared stream.
            using (SingleInstance.StringDataReceived.Subscribe(data => received.TrySetResult(data)))
            using (var first = new PitchSingleInstance(uniqueId, firstArguments))
            {
                // The first instance takes the name and returns true, meaning startup continues.
                Assert.True(first.CheckAndNotify());
                using (var second = new PitchSingleInstance(uniqueId, secondArguments))
                {
                    // The second finds the name taken and sends its own link rather than the
                    // first's, as the final assert checks. It returns false, so its startup stops.
                    Assert.False(second.CheckAndNotify());
                }

                // WhenAny races the handoff against a ten-second delay; if the delay wins,
                // Assert.Same fails instead of the test hanging.
                Assert.Same(received.Task, await Task.WhenAny(received.Task, Task.Delay(10000)));
                Assert.Equal("lorvino://open/abc/obj", received.Task.Result);
            }
        }

        [Fact]
        public async Task TheSchemeOpensAStoredLorvinoByOidOnly()
        {
            var container = ContainerTests.BuildContainer();
            var preferences = container.GetInstance<IPreferencesDataStorage>();
            preferences.UpdateUserAccount(new UserAccount { UserId = UserId.Create("scheme-test") });
            var store = container.GetInstance<ILorvinoStore>();
            var descriptor = await store.CreateNewLocalLorvino();
            // The 32-digit GUID form cannot match any other stored descriptor's oid.
            var oid = Guid.NewGuid().ToString("N");
            descriptor.Oid = Oid.Create(oid);
            Assert.True(await store.SaveLorvinoDescriptorAsync(descriptor));
            var opener = new RecordingOpener();
            var scheme = new PitchAppScheme(container.GetInstance<IDiagnosticsLoggingHelper>(), container.GetInstance<ILorvinoDescriptorFilter>(), opener);
            try
            {
                // None of the next three links opens anything: one has a verb other than open, one
                // has an oid with no stored descriptor, and one has OPEN in upper case, so the
                // verb check is case-sensitive.
                scheme.Evaluate($"lorvino://edit/{oid}");
                scheme.Evaluate("lorvino://open/unknown-oid");
                scheme.Evaluate($"lorvino://OPEN/{oid}");
                Assert.Empty(opener.Opened);

                // Text after the oid, leading slash included, becomes the descriptor's
                // DeepLinkingParameters, and the very instance from the store is handed to the
                // opener.
                scheme.Evaluate($"lorvino://open/{oid}/slide-7");
                Assert.Same(descriptor, Assert.Single(opener.Opened));
                Assert.Equal("/slide-7", descriptor.LorvinoState.DeepLinkingParameters);

                // A trailing slash alone replaces the earlier /slide-7 with an empty string.
                scheme.Evaluate($"lorvino://open/{oid}/");
                Assert.Equal("", descriptor.LorvinoState.DeepLinkingParameters);
            }
            finally
            {
                // Cleanup runs even when an assert fails, removing the descriptor and signing the
                // account out.
                await store.DeleteLorvinoAsync(descriptor.Lid);
                preferences.UpdateUserAccount(null);
            }
        }

        [Fact]
        public void TheSchemeIsRegisteredForTheCurrentUser()
        {
            // Makes sure the Classes key exists before registration, closing the handle at once.
            Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Classes")?.Dispose();
            var container = ContainerTests.BuildContainer();

            // Registration only needs the logging helper; the filter and opener are passed as
            // null.
            new PitchAppScheme(container.GetInstance<IDiagnosticsLoggingHelper>(), null, null).RegisterSchemeIfNotPresent();

            using (var key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Classes\lorvino"))
            using (var command = key.OpenSubKey(@"shell\open\command"))
            {
                Assert.Equal("URL:Lorvino Business Protocol", key.GetValue(""));
                Assert.Equal("", key.GetValue("URL Protocol"));
                // The open command quotes both the assembly path and %1, the placeholder Windows
                // replaces with the clicked link.
                Assert.Equal($"\"{typeof(PitchAppScheme).Assembly.Location}\" \"%1\"", command.GetValue(""));
            }
        }

        [Fact]
        public void ACrashIsReportedWithThePitchTags()
        {
            var reporting = new PitchCrashReporting();
            var marker = Guid.NewGuid().ToString();

            reporting.ReportCrash(new InvalidOperationException(marker));

            // The report file may hold earlier reports, so the line containing this run's GUID
            // message is picked; if there are several, the last one is used.
            var report = JObject.Parse(File.ReadLines(reporting.CrashClient.ReportFilePath).Last(line => line.Contains(marker)));
            Assert.Equal(new[] { "pitch", "x64" }, report["Tags"].ToObject<string[]>());
            Assert.Equal(typeof(InvalidOperationException).FullName, (string)report["Error"]["ClassName"]);
        }

        private class RecordingOpener : ILorvinoOpener
        {
            public List<LorvinoDescriptor> Opened { get; } = new List<LorvinoDescriptor>();

            public void OpenLorvinoDescriptor(LorvinoDescriptor lorvinoDescriptor) => Opened.Add(lorvinoDescriptor);
        }
    }
}
