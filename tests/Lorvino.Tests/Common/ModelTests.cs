/*
 * Checks the account, licence, download-result, privacy, role, service-result and id model types
 * by building instances directly or through Newtonsoft.Json and asserting on their helper methods.
 * The licence tests change one LicenseInformation held by a UserAccount, so each assertion sees
 * only the flags set just before it. The time tests depend on Budapest being UTC+1 in winter and
 * UTC+2 in summer, with the switch nights handled as shown.
 */
using System;
using System.Linq;
using System.Net;
using System.Reflection;
using JalleRio.Windows.Common.Core.Models;
using JalleRio.Windows.Common.Logging.Models.LogFields;
using JalleRio.Windows.Common.Logging.Utils;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Models.Specific;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Common.Services.Models.ServiceRequestResults;
using JalleRio.Windows.Common.Services.Models.Share;
using JalleRio.Windows.Common.Utils;
using Newtonsoft.Json;
using Xunit;

namespace Lorvino.Tests.Common
{
    public class ModelTests
    {
        [Fact]
        public void FeaturesNeedAHeldUnexpiredLicenceThatGrantsThem()
        {
            // The licence is enabled, in trial and grants three of the four features; the first
            // asserts show that being in trial does not block any of them.
            var licence = new LicenseInformation
            {
                IsEnabled = true,
                IsInTrial = true,
                Features = new Features { IsPitchCreate = true, CanInviteForPitchComment = true, CanRemotePresent = true, CanViewPitchAnalytics = false }
            };
            // Only EffectiveLicenseInformation is set, so the account checks below read this very
            // object and see each later change to it.
            var account = new UserAccount { EffectiveLicenseInformation = licence };

            Assert.True(account.IsPitchLorvinoCreationEnabled());
            Assert.True(account.IsShareForCommentingEnabled());
            Assert.True(account.IsLiveLorvinoEnabled());
            // CanViewPitchAnalytics is false, so analytics stay off even with an enabled,
            // unexpired licence.
            Assert.False(account.IsPitchAnalyticsAvailable());

            // An expired licence turns off features that its Features object still grants.
            licence.IsExpired = true;
            Assert.False(account.IsPitchLorvinoCreationEnabled());
            Assert.False(account.IsLiveLorvinoEnabled());

            licence.IsExpired = false;
            // IsExpired is reset first, so the disabled flag alone explains the false result.
            licence.IsEnabled = false;
            Assert.False(account.IsShareForCommentingEnabled());

            licence.IsEnabled = true;
            // With no Features object at all, the creation check reads false instead of throwing.
            licence.Features = null;
            Assert.False(account.IsPitchLorvinoCreationEnabled());

            // Only the effective licence counts, not the Pitch or Core one.
            var withoutEffective = new UserAccount { Pitch = licence, Core = licence };
            Assert.False(withoutEffective.IsPitchLorvinoCreationEnabled());
        }

        [Fact]
        public void ValidUntilIsABudapestLocalTime()
        {
            // Both the form with T and the form with a space are parsed; the value keeps the
            // wall-clock time as written and has Unspecified kind, so the machine's zone does not
            // shift it.
            var summer = new LicenseInformation { ValidUntil = "2024-05-31T23:59:59" };
            var winterMidnight = new LicenseInformation { ValidUntil = "2024-01-15 00:00:00" };

            Assert.Equal(new DateTime(2024, 5, 31, 23, 59, 59), summer.ValidUntilDateTime());
            Assert.Equal(DateTimeKind.Unspecified, summer.ValidUntilDateTime().Kind);
            // Summer: Budapest is UTC+2, so 23:59:59 local becomes 21:59:59 UTC on the same day.
            Assert.Equal(new DateTime(2024, 5, 31, 21, 59, 59, DateTimeKind.Utc), summer.ValidUntilDateTime().FromBudapestTimeZoneToUtc());
            // Winter: Budapest is UTC+1, so local midnight becomes 23:00 UTC on the previous day.
            Assert.Equal(new DateTime(2024, 1, 14, 23, 0, 0, DateTimeKind.Utc), winterMidnight.ValidUntilDateTime().FromBudapestTimeZoneToUtc());

            // A missing, empty or unparsable value gives DateTime.MinValue instead of an
            // exception, so callers have to treat MinValue as no date.
            Assert.Equal(DateTime.MinValue, new LicenseInformation().ValidUntilDateTime());
            Assert.Equal(DateTime.MinValue, new LicenseInformation { ValidUntil = "" }.ValidUntilDateTime());
            Assert.Equal(DateTime.MinValue, new LicenseInformation { ValidUntil = "next year" }.ValidUntilDateTime());
        }

        [Fact]
        public void BudapestTimeFollowsTheSummerTimeSwitch()
        {
            // Just before the spring switch the clock is still on winter time: 01:59 local minus
            // one hour is 00:59 UTC.
            Assert.Equal(new DateTime(2024, 3, 31, 0, 59, 0), new DateTime(2024, 3, 31, 1, 59, 0).FromBudapestTimeZoneToUtc());
            // Local 02:00 to 02:59 does not exist on the switch night; 03:00 is already summer
            // time, so it maps to 01:00 UTC, one UTC minute after the case above.
            Assert.Equal(new DateTime(2024, 3, 31, 1, 0, 0), new DateTime(2024, 3, 31, 3, 0, 0).FromBudapestTimeZoneToUtc());
            // The autumn hour that occurs twice is taken as winter time.
            Assert.Equal(new DateTime(2024, 10, 27, 1, 30, 0), new DateTime(2024, 10, 27, 2, 30, 0).FromBudapestTimeZoneToUtc());
            // The Kind of the value does not matter: it is read as Budapest time.
            Assert.Equal(new DateTime(2024, 7, 1, 10, 0, 0), new DateTime(2024, 7, 1, 12, 0, 0, DateTimeKind.Local).FromBudapestTimeZoneToUtc());

            // Compares the current Budapest time with UTC now; the difference must be one or two
            // hours, depending on the season when the test runs.
            var offset = DateTimeExtensions.NowBudapestLocalTime() - DateTime.UtcNow;
            // The 0.01 hour tolerance, 36 seconds, absorbs the time between the two clock reads;
            // the offset is passed as the failure message.
            Assert.True(Math.Abs(offset.TotalHours - 1) < 0.01 || Math.Abs(offset.TotalHours - 2) < 0.01, offset.ToString());
        }

        [Fact]
        public void DownloadResultTellsSuccessAndWhetherARetryCanHelp()
        {
            // NotModified counts as a success, just as OK does.
            Assert.True(new MediaDownloadResult(HttpStatusCode.OK).Succeeded());
            Assert.True(new MediaDownloadResult(HttpStatusCode.NotModified).Succeeded());
            Assert.Equal("success", new MediaDownloadResult(HttpStatusCode.OK).ToLogValue());

            var notFound = new MediaDownloadResult(HttpStatusCode.NotFound);
            Assert.False(notFound.Succeeded());
            Assert.True(notFound.IsNotRetryableFailure());
            // Failures are logged as http_ followed by the numeric status code, and ToString gives
            // the same text.
            Assert.Equal("http_404", notFound.ToLogValue());
            Assert.Equal("http_404", notFound.ToString());

            // A server error, a request timeout and 429 are all failures that a retry may fix; of
            // the statuses checked here, only 404 is flagged as not retryable.
            Assert.False(new MediaDownloadResult(HttpStatusCode.InternalServerError).IsNotRetryableFailure());
            Assert.False(new MediaDownloadResult(HttpStatusCode.RequestTimeout).IsNotRetryableFailure());
            // 429 (too many requests) is cast from its number.
            Assert.False(new MediaDownloadResult((HttpStatusCode)429).IsNotRetryableFailure());
            // A redirect is not a success, even though it is not an error status.
            Assert.False(new MediaDownloadResult(HttpStatusCode.MovedPermanently).Succeeded());

            // A result built from a text reason has no status code; the reason becomes the log
            // value, and the result is not flagged as non-retryable.
            var canceled = new MediaDownloadResult("canceled");
            Assert.False(canceled.Succeeded());
            Assert.False(canceled.IsNotRetryableFailure());
            Assert.Equal("canceled", canceled.ToLogValue());
        }

        [Fact]
        public void BackendPrivacyMapsToTheDesktopLevel()
        {
            // Privacy strings are matched without regard to case, as the capitalised Public shows;
            // an unknown string or a null Privacy gives Unknown instead of failing.
            Assert.Equal(DesktopPrivacyLevel.OnlyLorvinoOwner, new RemoteLorvinoV4 { Privacy = "private" }.GetPrivacyLevel());
            Assert.Equal(DesktopPrivacyLevel.Public, new RemoteLorvinoV4 { Privacy = "Public" }.GetPrivacyLevel());
            Assert.Equal(DesktopPrivacyLevel.Discoverable, new RemoteLorvinoV4 { Privacy = "discoverable" }.GetPrivacyLevel());
            Assert.Equal(DesktopPrivacyLevel.Unknown, new RemoteLorvinoV4 { Privacy = "secret" }.GetPrivacyLevel());
            Assert.Equal(DesktopPrivacyLevel.Unknown, new RemoteLorvinoV4().GetPrivacyLevel());
        }

        [Fact]
        public void TheInviteRoleIsTheHighestTheUserMayGive()
        {
            // The first flag grants editing and the second commenting; with neither set, the role
            // falls back to Viewer.
            Assert.Equal(ContributionType.Editor, ContributionTypeHelper.GetContributionType(true, false));
            Assert.Equal(ContributionType.Commenter, ContributionTypeHelper.GetContributionType(false, true));
            Assert.Equal(ContributionType.Viewer, ContributionTypeHelper.GetContributionType(false, false));

            // JsonValue gives the lower-case name of each role.
            Assert.Equal(new[] { "viewer", "commenter", "editor" },
                new[] { ContributionType.Viewer, ContributionType.Commenter, ContributionType.Editor }.Select(role => role.JsonValue()));
        }

        [Fact]
        public void OnlyASuccessfulAnswerWithContentIsValid()
        {
            // An empty string is valid content; only a null payload or a failed request makes the
            // result invalid.
            Assert.True(new ServiceRequestResult<string>(true, "").IsValidResult());
            Assert.False(new ServiceRequestResult<string>(true, null).IsValidResult());
            Assert.False(new ServiceRequestResult<string>(false, "{}").IsValidResult());
        }

        [Fact]
        public void IdsTravelThroughJsonAsPlainValues()
        {
            // UserId arrives as a JSON number and the licence type id as a string, and both are
            // read into their wrapper types.
            var account = JsonConvert.DeserializeObject<UserAccount>(
                "{\"UserId\":211651161,\"Email\":\"a@b.c\",\"Pitch\":{\"ObfuscatedLicenseTypeId\":\"Zk9xQ\",\"IsEnabled\":true}}");

            // The numeric id equals a UserId created from its decimal text.
            Assert.Equal(UserId.Create("211651161"), account.UserId);
            Assert.Equal(Oid.Create("Zk9xQ"), account.Pitch.ObfuscatedLicenseTypeId);

            // Serializing and reading back must give equal ids, so the wrappers are written in a
            // form the reader accepts again; the absent Core stays null.
            var stored = JsonConvert.DeserializeObject<UserAccount>(JsonConvert.SerializeObject(account));
            Assert.Equal(account.UserId, stored.UserId);
            Assert.Equal(account.Pitch.ObfuscatedLicenseTypeId, stored.Pitch.ObfuscatedLicenseTypeId);
            Assert.Null(stored.Core);

            // The lower-case oid key maps to the Oid property, and a JSON null gives a null Oid
            // instead of an empty wrapper.
            var created = JsonConvert.DeserializeObject<RemoteLorvinoV4>("{\"oid\":\"x1y2\"}");
            Assert.Equal(Oid.Create("x1y2"), created.Oid);
            Assert.Null(JsonConvert.DeserializeObject<RemoteLorvinoV4>("{\"oid\":null}").Oid);
        }

    }
}
