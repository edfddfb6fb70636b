/*
 * Extends ModelNotice with paired Chinese and English titles, image references and button texts,
 * one property for each language.
 */
namespace LorroRix.Model
{
    public class ModelNoticeEx : ModelNotice
    {
        public string titleCn { get; set; }
        public string titleEn { get; set; }
        public string imageCn { get; set; }
        public string imageEn { get; set; }
        public string btnCn { get; set; }
        public string btnEn { get; set; }
    }
}
