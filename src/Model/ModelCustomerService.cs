/*
 * Holds a customer-service reply's content, with ocr_result as an int.
 */
using LorroRix.Common;

namespace LorroRix.Model
{
    public class ModelCustomerService
    {
        public int ocr_result { get; set; }
        public string content { get; set; }
    }
}
