using System;
using System.Linq;
using System.Threading.Tasks;
using Evdetec.DAL;
using Evdetec.DAL.Param;
using Xunit;

namespace Evdetec.Tests.DAL
{
    [Collection(ServerCollection.Name)]
    public class MiscellaneousModelTests
    {
        /// <summary>
        /// Ads of this class expire far ahead of any other test's, so the DueTo filter leaves out most others.
        /// </summary>
        private const string DueTo = "2097-06-01";

        private readonly ServerFixture _fixture;

        public MiscellaneousModelTests(ServerFixture fixture)
        {
            _fixture = fixture;
        }

        private static AdvertisementParam Ad(string title, string dueTo = "2097-06-02", string screen = "http://example.com/banner.png",
            string home = "http://example.com/", string region = "4")
        {
            return new AdvertisementParam { Title = title, DueTo = dueTo, ScreenAddLink = screen, HomePageLink = home, RegionId = region };
        }

        [Fact]
        public void AddAdvertisements_TurnsEachValidationErrorIntoItsMessage()
        {
            _fixture.LoginNewUser();
            var model = new MiscellaneousModel();
            var cases = new[]
                            {
                                Tuple.Create((AdvertisementParam[])null, "Some problem appears."),
                                Tuple.Create(new[] { Ad("x", screen: null) }, "You have written invalid Banner Link!"),
                                Tuple.Create(new[] { Ad("x", home: null) }, "You have written invalid Homepage Link!"),
                                Tuple.Create(new[] { Ad("x", region: null) }, "You haven't selected Region!"),
                                Tuple.Create(new[] { Ad("x", region: "99") }, "You have selected invalid Region!"),
                                Tuple.Create(new[] { Ad("x", dueTo: "2001-01-01") }, "Due To must be set in future!")
                            };

            foreach (var c in cases)
            {
                Assert.Equal(c.Item2, Assert.Throws<Exception>(() => model.AddAdvertisements(c.Item1)).Message);
            }
        }

        [Fact]
        public void Advertisements_AreAddedPagedUpdatedAndDeleted()
        {
            _fixture.LoginNewUser();
            var model = new MiscellaneousModel();
            uint before;
            model.GetAdvertisements(1, 0, out before, null, null, DueTo);
            AdvertisementParam[] added = model.AddAdvertisements(new[] { Ad("one"), Ad("two"), Ad("three") }).ToArray();
            Assert.All(added, a => Assert.False(string.IsNullOrEmpty(a.AddId)));

            uint count;
            Assert.Equal(2, model.GetAdvertisements(2, 0, out count, "title", "asc", DueTo).Count());
            Assert.Equal(before + 3, count);

            added[0].Title = "first";
            Assert.True(model.UpdateAdvertisements(new[] { added[0] }));
            Assert.Contains("first", model.GetAdvertisements(10, 0, out count, "title", "asc", DueTo).Select(a => a.Title));

            Assert.True(model.DeleteAdvertisements(new[] { added[1] }));
            Assert.DoesNotContain("two", model.GetAdvertisements(10, 0, out count, "title", "asc", DueTo).Select(a => a.Title));
            Assert.Equal(before + 2, count);

            Assert.Single(model.GetAdvertisements(1));
            Assert.NotNull(model.GetAdvertisement());
            // Adverts left on the shared server would open an advert window after other tests' jobs.
            Assert.True(model.DeleteAdvertisements(new[] { added[0], added[2] }));
        }

        [Fact]
        public void GetRegions_GivesTheSevenRegionsToParallelCallers()
        {
            SessionManager.Instance.SessionId = null;

            string[][] results = Enumerable.Range(0, 6)
                .Select(i => Task.Run(() => new MiscellaneousModel().GetRegions().Select(r => r.Name).ToArray()))
                .Select(t => t.Result).ToArray();

            Assert.All(results, names => Assert.Equal(7, names.Length));
            Assert.Contains("Europe", results[0]);
        }

        [Fact]
        public void Users_AreUpdatedAndFoundByFiltersAndPages()
        {
            string company = "Company " + Guid.NewGuid().ToString("N");
            string[] logins = Enumerable.Range(0, 3).Select(i => _fixture.LoginNewUser()).ToArray();
            var model = new MiscellaneousModel();
            foreach (string login in logins)
            {
                _fixture.Login(login);
                model.UpdateUsersData(new[] { new UserParam { UserLogin = login, CompanyName = company } });
            }

            uint count;
            UserParam byLogin = Assert.Single(model.GetUsers(10, 0, out count, searchData: new UserParam { UserLogin = logins[1] }));
            Assert.Equal(company, byLogin.CompanyName);
            Assert.Equal(2, model.GetUsers(2, 0, out count, "user_login", "asc", new UserParam { CompanyName = company }).Count());
            Assert.Equal(3u, count);
            Assert.Single(model.GetUsers(2, 2, out count, "user_login", "asc", new UserParam { CompanyName = company }));
        }
    }
}
