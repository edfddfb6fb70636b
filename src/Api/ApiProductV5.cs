/*
 * Fetches the membership product list for one product type and filters it down to the items that
 * should be offered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using LorroRix.EnumClass;
using LorroRix.Model;

namespace LorroRix.Api
{
    /// <summary>
    /// 会员产品相关
    /// </summary>
    public class ApiProductV5 : ApiBase
    {
        /// <summary>
        /// Never returns null. Any exception while deserializing, including a null reply string, is
        /// caught and gives an empty list.
        /// </summary>
        public List<ProductItem> GetProductList(string curType)
        {
            var model = new
            {
                product_type = curType
            };
            string result = PostUrlJson(EVersion.v5, EMethod.product_list, model);
            try
            {
                var rtnModel = JsonConvert.DeserializeObject<RootRtn<List<ProductItem>>>(result);
                if (rtnModel != null && rtnModel.data != null)
                {
                    //过滤掉折扣和ios的产品
                    return rtnModel.data.Where(item => item.is_ios == 0 && item.state == 1 && item.is_discount == 0)
                        .OrderByDescending(item => item.state)
                        .ThenBy(item => item.amount)
                        .ToList();
                }
            }
            catch (Exception ex)
            {
            }
            return new List<ProductItem>();
        }

    }
}
