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
    }
}
