/*
 * Exercises MiscellaneousModel against the shared test server. It covers the advert validation
 * messages, a full add, update and delete cycle, and region lookups without a session. The advert
 * tests log in a fresh account first. The listing calls filter by the far-off DueTo, so adverts
 * from other tests rarely show up.
 */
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

        /// <summary>
        /// Builds an advert that passes every check. Each validation case nulls or alters exactly
        /// one argument, so it hits exactly one rule.
        /// </summary>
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
            // Each case pairs bad input with the exact message that the model's exception must
            // carry. A null list gets the generic message.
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
                // Assert.Throws<Exception> passes only for exactly System.Exception, not a
                // subtype, so the model must throw the base type.
                Assert.Equal(c.Item2, Assert.Throws<Exception>(() => model.AddAdvertisements(c.Item1)).Message);
            }
        }

        [Fact]
        public void Advertisements_AreAddedUpdatedAndDeleted()
        {
            _fixture.LoginNewUser();
            var model = new MiscellaneousModel();
            uint count;
            // ToArray fixes the returned adverts. The later update and delete calls reuse their
            // AddId values.
            AdvertisementParam[] added = model.AddAdvertisements(new[] { Ad("one"), Ad("two"), Ad("three") }).ToArray();
            Assert.All(added, a => Assert.False(string.IsNullOrEmpty(a.AddId)));

            added[0].Title = "first";
            Assert.True(model.UpdateAdvertisements(new[] { added[0] }));
            // Asks for up to ten adverts from offset 0, sorted by title ascending and filtered by
            // DueTo. The count output is not checked.
            Assert.Contains("first", model.GetAdvertisements(10, 0, out count, "title", "asc", DueTo).Select(a => a.Title));

            Assert.True(model.DeleteAdvertisements(new[] { added[1] }));
            Assert.DoesNotContain("two", model.GetAdvertisements(10, 0, out count, "title", "asc", DueTo).Select(a => a.Title));

            // The one-argument call must return exactly one advert while added[0] and added[2]
            // still exist.
            Assert.Single(model.GetAdvertisements(1));
            Assert.NotNull(model.GetAdvertisement());
            // Adverts left on the shared server would open an advert window after other tests' jobs.
            Assert.True(model.DeleteAdvertisements(new[] { added[0], added[2] }));
        }

        [Fact]
        public void GetRegions_AnswersEachOfParallelCallers()
        {
            // Clears the session, so the region lookup must work without a login.
            SessionManager.Instance.SessionId = null;

            // Each of six tasks asks a new model for the region names. Every resulting array must
            // be equal to the first one, and the first must not be empty.
            string[][] results = Enumerable.Range(0, 6)
                .Select(i => Task.Run(() => new MiscellaneousModel().GetRegions().Select(r => r.Name).ToArray()))
                .Select(t => t.Result).ToArray();

            Assert.NotEmpty(results[0]);
            Assert.All(results, names => Assert.Equal(results[0], names));
        }
    }
}
