using System;
using System.Collections.Generic;
using Xunit;

namespace DalsaBex.Tests
{
    public class HttpHelperTests
    {
        [Fact]
        public void ParseParamsSplitsOnTheFirstEqualsAndDecodes()
        {
            var parsed = HttpHelper.ParseParams("?a=1&b=x=y&c&n%20m=v+w%26");
            Assert.Equal("1", parsed["a"]);
            Assert.Equal("x=y", parsed["b"]);
            Assert.Null(parsed["c"]);
            Assert.Equal("v w&", parsed["n m"]);
            Assert.Equal(4, parsed.Count);
            Assert.Throws<ArgumentNullException>(() => HttpHelper.ParseParams(""));
        }

        [Fact]
        public void AuthenticateSetsOneBasicHeader()
        {
            var headers = new Dictionary<string, string> { { "AUTHORIZATION", "old" } };
            Assert.Same(headers, headers.Authenticate("u", "p"));
            Assert.Equal("Basic dTpw", headers["AUTHORIZATION"]);
            Assert.Single(headers);
        }
    }
}
