using System.Collections.Generic;
using Xunit;

namespace Backgammon.Tests
{
    /// <summary>The web view's requests: the form body that a POST page receives.</summary>
    public class WebViewTests
    {
        [Fact]
        public void PostedValuesKeepTheirAmpersandsEqualsPlusesAndSpaces()
        {
            var request = WebViewRequest.PostRequest("https://support.example.invalid/form", new Dictionary<string, string>
            {
                { "name", "Ann & Bob" },
                { "message", "1+1=2" }
            });
            Assert.Equal("name=Ann%20%26%20Bob&message=1%2B1%3D2", request.postData);
        }
    }
}
