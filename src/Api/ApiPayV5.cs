/*
 * Calls the server's version 5 payment endpoints: place a unified order, record an order, query or
 * refund one, and fetch the order and reward lists. Every method except unifiedOrder requires a
 * valid CState.loginShare session. Each failure is reported in its own way: an invalid ModelWxPay,
 * -1, false or a null list.
 */
using Newtonsoft.Json;
using LorroRix.Api.Models;
using LorroRix.Common;
using LorroRix.EnumClass;
using LorroRix.Model;

namespace LorroRix.Api
{
    public class ApiPayV5 : ApiBase
    {
        /// <summary>
        /// Posts any request object as is, without a session check, and maps the string-typed
        /// envelope into a ModelWxPay. With code 0, message holds data and tradeNo is copied. Any
        /// other code puts msg in message and marks the model invalid. A null envelope returns the
        /// freshly created model with its default field values.
        /// </summary>
        public ModelWxPay unifiedOrder<T>(T t)
        {
            var model = new ModelWxPay();

            // The returned tradeNo can later be passed to GetWxPayStatus.
            var json = PostUrlJson(EVersion.v5, EClass.pay, EMethod.unified_order, t, 15000);
            var rtn = JsonConvert.DeserializeObject<RootRtn<string>>(json);
            if (rtn != null)
            {
                if (rtn.code == 0)
                {
                    model.message = rtn.data;
                    model.isValid = true;
                    model.tradeNo = rtn.tradeNo;
                }
                else
                {
                    model.message = rtn.msg;
                    model.isValid = false;
                }
            }

            return model;
        }

        public void AddOrder(ModelOrder model)
        {
            if (!CState.loginShare.IsValid())
            {
                return;
            }

            // A new Guid nonce is written into the caller's model before sending, so the caller's
            // object is changed. The reply is not read.
            model.nonce = System.Guid.NewGuid().ToString();

            PostUrlJson(EVersion.v5, EClass.pay, EMethod.add_order, model, 15000);
        }

        /// <summary>
        /// Returns the numeric order status from the reply's data. It returns -1 when the session
        /// is invalid, the code is nonzero or data is null.
        /// </summary>
        public int GetWxPayStatus(string tradeNo)
        {
            if (!CState.loginShare.IsValid())
            {
                return -1;
            }

            //1.请求
            var groupReq = new GetOrderReq(tradeNo);
            var json = PostUrlJson(EVersion.v5, EClass.pay, EMethod.queryOrder, groupReq, 15000);
            var rtn = JsonConvert.DeserializeObject<RootRtn>(json);
            if (rtn != null && rtn.code == 0 && rtn.data != null)
            {
                // data is converted with Convert.ToInt32, so a non-numeric value would throw to
                // the caller.
                return System.Convert.ToInt32(rtn.data);
            }

            return -1;
        }

        /// <summary>
        /// Returns true only when the refund reply has code 0. An invalid session, an empty reply
        /// or any other code gives false.
        /// </summary>
        public bool RefundOrder(string transaction_id)
        {
            if (!CState.loginShare.IsValid())
            {
                return false;
            }

            var groupReq = new MGetOrderReq(transaction_id, System.Guid.NewGuid().ToString());

            //1.请求
            var json = PostUrlJson(EVersion.v5, EClass.pay, EMethod.refundOrder, groupReq, 15000);
            if (string.IsNullOrEmpty(json))
            {
                return false;
            }

            //2.解析
            var rtn = JsonConvert.DeserializeObject<RootRtn>(json);
            if (rtn != null && rtn.code == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns null unless the session is valid and the reply has code 0 with data present.
        /// </summary>
        public ModelOrderList GetOrderList()
        {
            ModelOrderList model = null;

            if (!CState.loginShare.IsValid())
            {
                return model;
            }

            //1.请求
            var groupReq = new GetOrderReq();
            var json = PostUrlJson(EVersion.v5, EClass.pay, EMethod.order_list, groupReq, 15000);
            //2.解析
            var rtn = JsonConvert.DeserializeObject<RootRtn>(json);
            if (rtn != null && rtn.code == 0 && rtn.data != null)
            {
                // Null values and JSON members with no matching property are ignored, so extra or
                // empty fields in data do not stop deserialization.
                var settings = new JsonSerializerSettings
                {
                    // Ignore null values
                    NullValueHandling = NullValueHandling.Ignore,
                    // Ignore missing values
                    MissingMemberHandling = MissingMemberHandling.Ignore
                };

                model = JsonConvert.DeserializeObject<ModelOrderList>(rtn.data.ToString(), settings);
            }

            return model;
        }

        /// <summary>
        /// Same flow and settings as GetOrderList, but it reads from the reward list endpoint.
        /// </summary>
        public ModelOrderList GetOrderRewardList()
        {
            ModelOrderList model = null;

            if (!CState.loginShare.IsValid())
            {
                return model;
            }

            //1.请求
            var groupReq = new GetOrderReq();
            var json = PostUrlJson(EVersion.v5, EClass.pay, EMethod.order_reward_list, groupReq, 15000);
            //2.解析
            var rtn = JsonConvert.DeserializeObject<RootRtn>(json);
            if (rtn != null && rtn.code == 0 && rtn.data != null)
            {
                var settings = new JsonSerializerSettings
                {
                    // Ignore null values
                    NullValueHandling = NullValueHandling.Ignore,
                    // Ignore missing values
                    MissingMemberHandling = MissingMemberHandling.Ignore
                };

                model = JsonConvert.DeserializeObject<ModelOrderList>(rtn.data.ToString(), settings);
            }

            return model;
        }
    }
}
