using System;
using System.Collections.Generic;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Utils.Lorvino;
using Xunit;

namespace Lorvino.Tests.Core
{
    public class LorvinoFilterProviderTests
    {
        private static readonly I18nString SyncedName = new I18nString(() => "All presentations");

        [Fact]
        public void HomeScreenFollowsTheChosenFilterAndTheSearchWithinIt()
        {
            using (var provider = new TestProvider())
            {
                var states = new List<HomeScreenState>();
                var changes = new List<LorvinoFilter>();
                provider.Subscribe(states.Add);
                provider.FilterChanged.Subscribe(changes.Add);

                // At first the synced presentations are listed.
                Assert.Equal(LorvinoListView.SyncedLorvinoList, provider.CurrentFilter.LorvinoListView);
                Assert.Null(provider.CurrentFilter.Fid);
                Assert.Same(SyncedName, provider.GetSelectedFilterName());

                var folder = new LorvinoFilter { LorvinoListView = LorvinoListView.SyncedLorvinoList, Fid = "f1" };
                var folderName = new I18nString(() => "Sales");
                provider.ChangeFilter(folder, folderName);
                Assert.Same(folder, provider.CurrentFilter);
                Assert.Same(folder, Assert.Single(changes));

                // A search runs within the folder and keeps its name; ending it restores the folder.
                provider.Search("plan");
                Assert.True(provider.CurrentFilter.IsSearching);
                Assert.Equal("f1", provider.CurrentFilter.Fid);
                Assert.Same(folderName, provider.GetSelectedFilterName());
                Assert.Null(folder.SearchText);
                provider.Search("");
                Assert.Same(folder, provider.CurrentFilter);

                // Choosing a filter ends the search; the chosen entry's filter is not changed.
                provider.Search("plan");
                var searching = new LorvinoFilter { LorvinoListView = LorvinoListView.MyOwnLorvinoList, SearchText = "x" };
                provider.ChangeFilter(searching, folderName);
                Assert.False(provider.CurrentFilter.IsSearching);
                Assert.Equal(LorvinoListView.MyOwnLorvinoList, provider.CurrentFilter.LorvinoListView);
                Assert.Equal("x", searching.SearchText);

                provider.ShowSyncedPrezis();
                Assert.Equal(LorvinoListView.SyncedLorvinoList, provider.CurrentFilter.LorvinoListView);
                Assert.Null(provider.CurrentFilter.Fid);
                Assert.Same(SyncedName, provider.GetSelectedFilterName());

                // Observers get each change of the home screen's state once.
                Assert.Equal("LorvinoList,SearchResults,LorvinoList,SearchResults,LorvinoList", string.Join(",", states));
                Assert.Equal(6, changes.Count);
            }
        }

        private class TestProvider : LorvinoFilterProvider
        {
            public TestProvider() : base(null, null, new AppI18n())
            {
            }
        }

        private class AppI18n : IAppDependentI18n
        {
            public I18n I18n => null;

            public I18nString SyncedPrezisFilterName => SyncedName;

            public void Dispose()
            {
            }
        }
    }
}
