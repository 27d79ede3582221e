/*
 * Runs one unit of a fresh account through ShareModel on the shared test server. The unit is added
 * with two members, read by name and by id, renamed with a new member list, then deleted by its
 * new name.
 */
using System.Linq;
using Evdetec.DAL;
using Evdetec.DAL.Param;
using Xunit;

namespace Evdetec.Tests.DAL
{
    [Collection(ServerCollection.Name)]
    public class ShareModelTests
    {
        private readonly ServerFixture _fixture;

        public ShareModelTests(ServerFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public void Units_AreAddedReadRenamedAndDeleted()
        {
            _fixture.LoginNewUser();
            var model = new ShareModel();
            Assert.True(model.AddUnitKey("alpha", new[] { "a@example.com", "b@example.com" }));

            UnitParam alpha = model.GetUnit(groupName: "alpha");
            Assert.Equal(new[] { "a@example.com", "b@example.com" }, alpha.UnitUser.Select(u => u.UserLogin));
            Assert.Equal("alpha", model.GetUnit(alpha.Id).Name);

            model.UpdateUnit(alpha.Id, "delta", new[] { "d@example.com" });
            Assert.Null(model.GetUnit(groupName: "alpha"));
            Assert.Equal("d@example.com", Assert.Single(model.GetUnit(alpha.Id).UnitUser).UserLogin);
            Assert.Equal("delta", model.GetUnit(alpha.Id).Name);

            // The unit is deleted by its new name and must then be gone under its id as well.
            Assert.True(model.DeleteGroup("delta"));
            Assert.Null(model.GetUnit(alpha.Id));
        }
    }
}
