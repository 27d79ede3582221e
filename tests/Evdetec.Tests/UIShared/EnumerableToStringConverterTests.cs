using System.Collections.Generic;
using System.Collections.ObjectModel;
using Evdetec.CustomControls.Converters;
using Xunit;

namespace Evdetec.Tests.UIShared
{
    /// <summary>
    /// The shared users and groups are kept in the user settings as one string each.
    /// </summary>
    public class EnumerableToStringConverterTests
    {
        [Fact]
        public void SharedUsers_SurviveTheSettingString()
        {
            var users = new ObservableCollection<string> { "anna@example.com", "bob@example.org" };

            string setting = EnumerableToStringConverter.Instance.Convert(users);

            Assert.DoesNotContain("\t", setting);
            Assert.Equal(users, EnumerableToStringConverter.Instance.ConvertBack<ObservableCollection<string>>(setting));
        }

        [Theory]
        [InlineData(null)]
        [InlineData("")]
        public void UnsetSetting_GivesAnEmptyList(string setting)
        {
            var users = EnumerableToStringConverter.Instance.ConvertBack<List<string>>(setting);

            Assert.NotNull(users);
            Assert.Empty(users);
        }
    }
}
