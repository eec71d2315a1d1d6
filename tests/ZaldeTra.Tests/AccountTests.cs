using Xunit;

namespace ZaldeTra.Tests
{
    public class AccountTests
    {
        [Fact]
        public void RegisterOpensTheTabs()
        {
            using (var phone = new PhoneFixture())
            {
                var screen = phone.SignUp("ann@example.com");
                Assert.Contains("page: NewsFeedPage", screen);
            }
        }
    }
}
