namespace LorroRix.Model
{
    public class TokenRtnCheck
    {
        /// <summary>
        /// The server sends the key as checked; this attribute maps it onto the property.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("checked")]// 将属性 Checked 映射到 checked
        public string Checked { get; set; }
    }
}
