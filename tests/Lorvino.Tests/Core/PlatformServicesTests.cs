/*
 * Exercises three core utilities through their public calls: the cancellation coordinator with its
 * per-reason tokens and registrations, the gate that lets one holder at a time change state, and
 * the XML provider, which extracts assets, page numbers and fonts and rewrites uploaded media
 * URLs. Each test builds its objects fresh, so no state is shared between them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.Utils;
using JalleRio.Windows.Core.Utils.Pdom;
using JalleRio.Windows.Core.Utils.Platform;
using JalleRio.Windows.Core.Utils.Threading;
using Xunit;

namespace Lorvino.Tests.Core
{
    public class PlatformServicesTests
    {
        [Fact]
        public void ACancellationReachesOnlyItsReasonAndALaterRoundStartsFresh()
        {
            var coordinator = new CancellationCoordinator();
            var logout = coordinator.GetLocalCancellationCoordinator(CancellationReason.Logout);
            var exit = coordinator.GetLocalCancellationCoordinator(CancellationReason.Exit);
            // The token is captured before cancelling because the assertions below show that Token
            // later hands out a new, uncancelled token; reading logout.Token after Cancel would
            // miss the cancelled one.
            var logoutToken = logout.Token;
            var onLogout = new BooleanDisposable();
            var onExit = new BooleanDisposable();
            logout.Register(onLogout);
            exit.Register(onExit);

            coordinator.Cancel(CancellationReason.Logout);

            Assert.True(logoutToken.IsCancellationRequested && onLogout.IsDisposed);
            // Only callers holding the earlier token see the cancellation; a fresh read of Token
            // starts a new round.
            Assert.False(logout.Token.IsCancellationRequested);
            // Cancelling the Logout reason leaves the Exit coordinator's token and its
            // registration untouched.
            Assert.False(exit.Token.IsCancellationRequested || onExit.IsDisposed);

            // After Dispose every token reads as cancelled, and a registration made afterwards is
            // disposed at once, as the late disposable shows.
            coordinator.Dispose();
            var late = new BooleanDisposable();
            exit.Register(late);
            Assert.True(exit.Token.IsCancellationRequested && logout.Token.IsCancellationRequested);
            Assert.True(onExit.IsDisposed && late.IsDisposed);
        }

        [Fact]
        public void OneHolderAtATimeAndNoneWhileChangesAreProhibited()
        {
            var access = new ThreadSafeAccess();
            // The first request holds the gate until it is disposed; a second request made
            // meanwhile returns at once with CanChangeState false.
            var first = access.RequestStateChange();
            Assert.True(first.CanChangeState);
            using (var second = access.RequestStateChange())
            {
                Assert.False(second.CanChangeState);
            }

            first.Dispose();
            // While a prohibition is held, even a request with no other holder is refused; once
            // the prohibition is disposed, requests succeed again.
            using (access.ProhibitStateChange())
            {
                Assert.False(access.RequestStateChange().CanChangeState);
            }

            Assert.True(access.RequestStateChange().CanChangeState);
        }

        [Fact]
        public void TheXmlGivesItsAssetsAndFontsAndPointsUploadedMediaOnline()
        {
            // The third asset kind is not known to the provider, so it parses as Unknown; the
            // repeated font file appears once in FontFileNames, and the pages value with a space
            // after the comma still gives 1 and 3.
            const string xml = "<lorvino><asset kind=\"image\" id=\"a1\" url=\"//lorvino-local/a1.png\"/>" +
                               "<asset kind=\"pdf\" id=\"p1\" url=\"https://m.example/p.pdf\" pages=\"1, 3\"/>" +
                               "<asset kind=\"youtube\" url=\"https://v.example/x\"/><font file=\"A.woff\"/><font file=\"A.woff\"/></lorvino>";
            var pdom = new PdomServiceProvider(null);

            var parsed = pdom.ParseXml(xml);
            // The content hash is the SHA-1 hex of the exact input string, so any change to the
            // XML changes it.
            Assert.Equal(HashProvider.Sha1Hex(xml), parsed.PitchContentHash);
            Assert.Equal(new[] { MediaAssetKind.Image, MediaAssetKind.Pdf, MediaAssetKind.Unknown }, parsed.MediaAssets.Select(a => a.Kind).ToArray());
            Assert.Equal(new List<int> { 1, 3 }, ((PdfMediaAsset)parsed.MediaAssets[1]).PageNumbers);
            Assert.Equal(new[] { "A.woff" }, parsed.FontFileNames);
            // An unclosed root gives null rather than an exception.
            Assert.Null(pdom.ParseXml("<lorvino>"));

            // The dictionary is keyed by the local asset URL as written in the XML; the matching
            // asset gets the entity's online URL, and the returned hash is recomputed over the
            // rewritten XML.
            var updated = pdom.UpdateUploadedMediaEntities(xml, new Dictionary<string, UploadMediaEntity>
            {
                ["//lorvino-local/a1.png"] = new UploadMediaEntity { ResourceId = "a1", Url = "https://m.example/a1.png" }
            });
            Assert.False(updated.IsPdomConversionError);
            Assert.Equal(HashProvider.Sha1Hex(updated.Xml), updated.Hash);
            Assert.Equal("https://m.example/a1.png", pdom.ParseXml(updated.Xml).MediaAssets[0].OnlineAssetUrl);
            // Input that is not XML is reported through IsPdomConversionError instead of being
            // thrown.
            Assert.True(pdom.UpdateUploadedMediaEntities("not xml", new Dictionary<string, UploadMediaEntity>()).IsPdomConversionError);
        }
    }
}
