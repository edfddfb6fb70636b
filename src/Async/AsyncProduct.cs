/*
 * Downloads the product lists for the CNY and USD currencies into the local database, reloads
 * CState.appData.productList from it, and refreshes the member-benefits view on the UI thread.
 * Exceptions in either sync method are caught and dropped.
 */
using System.Windows;
using LorroRix.Api;
using LorroRix.Common;
using LorroRix.Local;

namespace LorroRix.Async
{
    public class AsyncProduct
    {
        ApiV5 apiV5 = new ApiV5();
        LocalDb localDb = new LocalDb();
        public void SyncAllProductData()
        {
            try
            {
                var cnyList = apiV5.ApiProduct.GetProductList("CNY");
                // A missing or empty CNY list ends the method before USD is fetched or the list is
                // reloaded; a missing or empty USD list likewise skips the reload.
                if (cnyList == null || cnyList.Count == 0) return;
                foreach (var item in cnyList)
                {
                    localDb.TProduct.CreateProduct(item);
                }
                var usdList = apiV5.ApiProduct.GetProductList("USD");
                if (usdList == null || usdList.Count == 0) return;
                foreach (var item in usdList)
                {
                    localDb.TProduct.CreateProduct(item);
                }
                CState.appData.productList.Clear();
                localDb.TProduct.GetAllProduct(out CState.appData.productList);
                Application.Current.Dispatcher.Invoke(()=> {
                    CState.windowControl.UpdateMemberBenefits();
                });
            }
            catch
            {

            }
        }

        /// <summary>
        /// Delegates to SyncProductData.
        /// </summary>
        public void SyncIncrementProductData()
        {
            SyncProductData();
        }

        public void SyncProductData()
        {
            try
            {
                var cnyList = apiV5.ApiProduct.GetProductList("CNY");
                // Here an empty list for one currency stops neither the other currency nor the
                // reload, and SaveOrUpdateProduct takes each whole list at once.
                if (cnyList != null && cnyList.Count > 0)
                {
                    localDb.TProduct.SaveOrUpdateProduct(cnyList);
                }
                var usdList = apiV5.ApiProduct.GetProductList("USD");
                if (usdList != null && usdList.Count > 0)
                {
                    localDb.TProduct.SaveOrUpdateProduct(usdList);
                }
                CState.appData.productList.Clear();
                // GetAllProduct must assign the field through out, so productList afterwards holds
                // the list it returns.
                localDb.TProduct.GetAllProduct(out CState.appData.productList);
                Application.Current.Dispatcher.Invoke(() =>
                {
                    CState.windowControl.UpdateMemberBenefits();
                });
            }
            catch
            {

            }
        }
    }
}
