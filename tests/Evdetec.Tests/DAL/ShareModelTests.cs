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
        public void ShareKeys_AreAddedReadAndDeleted()
        {
            string friend = _fixture.RegisterConfirmed();
            _fixture.LoginNewUser();
            var model = new ShareModel();
            string fileName = CryptographyModelTests.AddKeyFile().Item1;
            Assert.True(model.AddUnitKey("team", new[] { "member@example.com" }));

            Assert.True(model.AddShareKey(fileName, new[] { friend }, new[] { "team" }));
            FileParam shared = model.GetShareKey(fileName);
            Assert.Contains(friend, shared.Users.Select(u => u.UserLogin));
            Assert.Equal("team", Assert.Single(shared.Units).Name);

            Assert.True(model.DeleteShareKey(fileName, new[] { friend }, new[] { "team" }));
            shared = model.GetShareKey(fileName);
            Assert.DoesNotContain(friend, shared.Users.Select(u => u.UserLogin));
            Assert.True(shared.Units == null || shared.Units.Length == 0);
        }

        [Fact]
        public void Units_AreAddedReadPagedRenamedAndDeleted()
        {
            _fixture.LoginNewUser();
            var model = new ShareModel();
            Assert.True(model.AddUnitKey("alpha", new[] { "a@example.com", "b@example.com" }));
            Assert.True(model.AddUnitKey("beta", new[] { "c@example.com" }));
            Assert.True(model.AddUnitKey("gamma", new string[0]));

            UnitParam alpha = model.GetUnit(groupName: "alpha");
            Assert.Equal(new[] { "a@example.com", "b@example.com" }, alpha.UnitUser.Select(u => u.UserLogin));
            Assert.Equal("alpha", model.GetUnit(alpha.Id).Name);

            int count;
            uint limit = 2;
            Assert.Equal(2, model.GetUnits(out count, ref limit, 0).Length);
            Assert.Equal(3, count);
            limit = 2;
            Assert.Single(model.GetUnits(out count, ref limit, 2));

            model.UpdateUnit(alpha.Id, "delta", new[] { "d@example.com" });
            Assert.Null(model.GetUnit(groupName: "alpha"));
            Assert.Equal("d@example.com", Assert.Single(model.GetUnit(alpha.Id).UnitUser).UserLogin);
            Assert.Equal("delta", model.GetUnit(alpha.Id).Name);

            Assert.True(model.DeleteGroup("delta"));
            Assert.Null(model.GetUnit(alpha.Id));
        }
    }
}
