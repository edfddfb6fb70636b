/*
 * Fetches the advert attribution from the server API and, when its advert_id is non-empty, stores
 * it as the local bd_vid row and returns it, whether or not the save succeeds; otherwise returns
 * null.
 */
using System;
using LorroRix.Local;
using LorroRix.Api;
using LorroRix.Model;

namespace LorroRix.Module
{
    public class AdvertSupport
    {
        private ApiV5 apiV5 = new ApiV5();
        private LocalDb localDb = new LocalDb();

        public ModelWebAdvert GetAdvert()
        {
            ModelWebAdvert modelWebAdvert = apiV5.ApiOther.GetAttribution();
            if (modelWebAdvert != null && !string.IsNullOrEmpty(modelWebAdvert.advert_id))
            {
                localDb.TAdvert.UpdateBdVid(modelWebAdvert.advert_id, Convert.ToInt32(modelWebAdvert.advert_type));
                return modelWebAdvert;
            }
            return null;
        }
    }
}
