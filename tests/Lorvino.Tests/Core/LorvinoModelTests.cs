using System;
using System.Collections.Generic;
using JalleRio.Windows.Common.Core.Models;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Models.Platform;
using Newtonsoft.Json;
using Xunit;

namespace Lorvino.Tests.Core
{
    public class LorvinoModelTests
    {
        [Fact]
        public void ADescriptorSurvivesTheStoresJsonWithoutItsRuntimeState()
        {
            var descriptor = new LorvinoDescriptor(Lid.Create("local-1"))
            {
                Oid = Oid.Create("abc123"),
                OwnerId = UserId.Create("42"),
                Title = "Plan",
                SyncedVersion = 3,
                PrivacyLevel = DesktopPrivacyLevel.Public,
                LastModifiedAt = new DateTime(2024, 7, 1, 12, 0, 0)
            };
            descriptor.LorvinoState.XmlSaveNeeded = true;

            var json = JsonConvert.SerializeObject(descriptor);
            var read = JsonConvert.DeserializeObject<LorvinoDescriptor>(json);

            Assert.Equal(Lid.Create("local-1"), read.Lid);
            Assert.Equal(Oid.Create("abc123"), read.Oid);
            Assert.Equal(UserId.Create("42"), read.OwnerId);
            Assert.Equal("Plan", read.Title);
            Assert.Equal(3u, read.OnlineVersion);
            Assert.Equal(DesktopPrivacyLevel.Public, read.PrivacyLevel);
            // Budapest summer time is UTC+2.
            Assert.Equal(new DateTime(2024, 7, 1, 10, 0, 0), read.LastModifiedAtUtc);
            Assert.False(read.LorvinoState.SaveNeeded);
            Assert.DoesNotContain("LorvinoState", json);
        }

        [Fact]
        public void ADescriptorIsLocalUntilItHasAnOnlineId()
        {
            var descriptor = new LorvinoDescriptor(Lid.Create("l"));
            var changed = new List<string>();
            descriptor.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            Assert.True(descriptor.IsCurrentlyLocal());
            descriptor.Oid = Oid.Create("o");
            Assert.False(descriptor.IsCurrentlyLocal());

            descriptor.UpdateLastModifiedAtFromOnlineIfExist();
            Assert.Equal(default(DateTime), descriptor.LastModifiedAt);
            descriptor.OnlineLastModifiedAt = new DateTime(2024, 1, 2);
            descriptor.UpdateLastModifiedAtFromOnlineIfExist();
            Assert.Equal(new DateTime(2024, 1, 2), descriptor.LastModifiedAt);

            descriptor.Title = "a";
            descriptor.Title = "a";
            Assert.Single(changed, "Title");
        }

        [Fact]
        public void SaveNeededIsReportedOnlyWhenItChanges()
        {
            var state = new LorvinoState();
            var reported = new List<bool>();
            state.SaveNeededStream.Subscribe(reported.Add);

            state.XmlSaveNeeded = true;
            state.PreviewSaveNeeded = true;
            state.XmlSaveNeeded = false;
            state.PreviewSaveNeeded = false;

            Assert.Equal(new[] { true, false }, reported);
        }

        [Fact]
        public void WindowIdsNameOneWindowEach()
        {
            var lid = Lid.Create("l1");

            Assert.True(WindowId.CreateLorvinoWindowId(lid) == new WindowId(Lid.Create("l1"), LorvinoWindowType.MainWindow));
            Assert.True(WindowId.CreatePdfExportWindowId(lid) != WindowId.CreateLorvinoWindowId(lid));
            Assert.True(WindowId.CreatePresenterViewWindowId(lid) != WindowId.CreatePdfExportWindowId(lid));
            Assert.True(WindowId.MainWindow != WindowId.CreateLorvinoWindowId(lid));
            Assert.False(WindowId.MainWindow == null);
        }
    }
}
