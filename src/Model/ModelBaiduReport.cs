/*
 * Shapes the conversion-report JSON body: a token plus conversion entries, the pay subtype adding
 * convertValue; Json.NET also serializes the public conversionTypes field.
 */
using System.Collections.Generic;

namespace LorroRix.Model
{
    public class ModelBaiduReport
    {
        public List<ModelConversionType> conversionTypes;
        public string token { get; set; }
    }

    public class ModelConversionType
    {
        public string logidUrl { get; set; }
        public string newType { get; set; }
    }

    public class ModelConversionTypePay : ModelConversionType
    {
        public int convertValue { get; set; }
    }
}
