using LorroRix.Utils;
using Xunit;

namespace LorroRix.Tests
{
    public class AesUtilsTests
    {
        [Fact]
        public void EncryptedRequestDecryptsBack()
        {
            string json = "{\"list_id\":\"todo_1\",\"content\":\"买牛奶\"}";
            string sent = AesUtils.Encrypt(json);
            Assert.NotEqual(json, sent);
            Assert.Equal(json, AesUtils.Decrypt(sent));
        }

        [Fact]
        public void ReplyThatIsNotEncryptedIsKeptAsItIs()
        {
            // A plain JSON or HTML error reply is not Base64: ApiBase passes it on unchanged.
            Assert.Equal("{\"code\":0}", AesUtils.Decrypt("{\"code\":0}"));
            Assert.Equal("<html>", AesUtils.Decrypt("<html>"));
            Assert.Equal("", AesUtils.Encrypt(""));
        }
    }
}
