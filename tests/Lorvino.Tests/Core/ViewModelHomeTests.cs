using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Caliburn.Micro;
using JalleRio.Windows.Common.Core.Models;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Models.Filter;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Utils.Lorvino;
using JalleRio.Windows.Core.ViewModels;
using Xunit;

namespace Lorvino.Tests.Core
{
    public class ViewModelHomeTests
    {
        [Fact]
        public async Task FilterSelectionAndSearchDecideWhatTheHomeScreenLists()
        {
            var fakes = new ViewModelFakes { UserAccount = new UserAccount { UserId = UserId.Create("me") } };
            var store = new Store
            {
                new LorvinoDescriptor(Lid.Create("l1")),
                new LorvinoDescriptor(Lid.Create("l2")) { Oid = Oid.Create("o2"), OwnerId = UserId.Create("me") },
                new LorvinoDescriptor(Lid.Create("l3")) { Oid = Oid.Create("o3"), OwnerId = UserId.Create("other") }
            };
            var provider = new Provider(fakes);
            var filters = new Filters(fakes);
            var list = new FakePage();
            var settings = new FakePage();
            var home = new Home(list, settings, fakes, store, provider, filters);
            var header = new Header(fakes, provider);

            await ((IActivate)home).ActivateAsync();
            Assert.Same(list, home.ActiveItem);
            Assert.Equal(new[] { 2, 1, 1, 1 }, new[] { home.SyncedLorvinoCount, home.OwnedSyncedLorvinoCount, home.SharedSyncedLorvinoCount, home.LocalLorvinoCount });
            Assert.True(home.IsSyncedPrezisNodeSelected);
            home.ShowSettings();
            Assert.Same(settings, home.ActiveItem);
            Assert.False(home.IsSyncedPrezisNodeSelected);

            // Selecting a folder lists its presentations.
            var folder = filters.AddFolder("f1", "Sales", false);
            Assert.Equal(3, filters.Count);
            filters.SelectedFilter = folder;
            Assert.Equal("f1", provider.CurrentFilter.Fid);
            Assert.Same(list, home.ActiveItem);
            Assert.False(home.IsSyncedPrezisNodeSelected);
            Assert.True(header.IsInFolderLabelVisible);
            Assert.Equal("Sales", header.Title.Value);

            // Searching searches the folder.
            header.SearchText = "plan";
            Assert.True(provider.CurrentFilter.IsSearching);
            Assert.Equal("f1", provider.CurrentFilter.Fid);
            Assert.Equal("SearchResults", header.Title.Value);

            // The synced node ends the search and the selection.
            home.ShowSyncedPrezis();
            Assert.Null(filters.SelectedFilter);
            Assert.False(provider.CurrentFilter.IsSearching);
            Assert.Null(provider.CurrentFilter.Fid);
            Assert.True(string.IsNullOrEmpty(header.SearchText));
            Assert.True(home.IsSyncedPrezisNodeSelected);

            // Signing out clears the filter without leaving the page shown; the folders go.
            filters.SelectedFilter = folder;
            home.ShowSettings();
            home.Logout();
            Assert.Equal(1, fakes.LogoutCount);
            Assert.Null(filters.SelectedFilter);
            Assert.Null(provider.CurrentFilter.Fid);
            Assert.Same(settings, home.ActiveItem);
            fakes.Authentication.OnNext(new AuthenticationResult(AuthenticationEvent.UserLoggedOut, false));
            Assert.Equal(2, filters.Count);
        }

        private class Home : HomeViewModel
        {
            public Home(FakePage list, FakePage settings, ViewModelFakes fakes, Store store, Provider provider, Filters filters)
                : base(list, fakes, null, null, fakes, store, null, provider, null, filters, settings, fakes, null, fakes)
            {
            }
        }

        private class Header : HeaderViewModel
        {
            public Header(ViewModelFakes fakes, Provider provider)
                : base(fakes, null, null, null, null, provider, fakes)
            {
            }
        }

        private class Provider : LorvinoFilterProvider
        {
            public Provider(ViewModelFakes fakes)
                : base(null, null, fakes)
            {
            }
        }

        private class Filters : LorvinoFilterListViewModel
        {
            public Filters(ViewModelFakes fakes)
                : base(null, fakes, fakes, null, null, null, fakes, fakes)
            {
            }
        }

        private class Store : List<LorvinoDescriptor>, ILorvinoStore
        {
            public IReadOnlyList<LorvinoDescriptor> LorvinoDescriptors => new LorvinoDescriptor[0];
            public Task<IReadOnlyList<LorvinoDescriptor>> LoadLorvinoDescriptorsAsync() => Task.FromResult<IReadOnlyList<LorvinoDescriptor>>(this);
            public Task<LorvinoDescriptor> CreateNewLocalLorvino() => throw new NotSupportedException();
            public Task<bool> SaveLorvinoDescriptorAsync(LorvinoDescriptor lorvinoDescriptor) => throw new NotSupportedException();
            public Task<string> GetLorvinoXmlContent(Lid lid) => throw new NotSupportedException();
            public Task<bool> SaveLorvinoXmlAsync(Lid lid, string lorvinoXml) => throw new NotSupportedException();
            public string GetLorvinoXmlFilePath(Lid lid) => throw new NotSupportedException();
            public Task<bool> CopyLorvinoFilesAsync(Lid sourceLid, Lid targetLid) => throw new NotSupportedException();
            public Task<bool> DeleteLorvinoAsync(Lid lid) => throw new NotSupportedException();
            public string UpdateLorvinoXmlWithUploadedMediaEntities(string lorvinoXml, IDictionary<string, UploadMediaEntity> mediaEntities) => throw new NotSupportedException();
        }
    }
}
