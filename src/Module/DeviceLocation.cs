/*
 * Wraps the Windows geolocation API. Three methods ask the system for location access and turn the
 * outcome into a bool or an int code. GetPosition reads one high-accuracy position, but only after
 * access is confirmed. Every method catches exceptions and returns a value instead of rethrowing.
 */
using System;
using System.Threading.Tasks;
using Windows.Devices.Geolocation;

namespace LorroRix.Module
{
    public class DeviceLocation
    {
        /// <summary>
        /// 检查访问许可
        /// </summary>
        /// <returns></returns>
        public async Task<bool> HasAccessPermissionAsync()
        {
            bool isSuccess = false;
            try
            {
                // Each call asks the system for access again. Only the Allowed status gives true;
                // any other status or any exception gives false.
                GeolocationAccessStatus gas = await Geolocator.RequestAccessAsync();
                isSuccess = ((gas == GeolocationAccessStatus.Allowed) ? true : false);
            }
            catch
            {
                isSuccess = false;
            }
            return isSuccess;
        }

        /// <summary>
        /// 检查访问许可
        /// </summary>
        /// <returns></returns>
        public async Task<int> CheckAccessPermissionAsync()
        {
            int issuccess = 0;
            try
            {
                GeolocationAccessStatus gas = await Geolocator.RequestAccessAsync();
                // Returns 0 when allowed and 1 for any other status. An exception gives -1, so
                // callers can tell a refusal from a failed request.
                issuccess = ((gas == GeolocationAccessStatus.Allowed) ? 0 : 1);
            }
            catch
            {
                issuccess = -1;
            }
            return issuccess;

        }


        /// <summary>
        /// 获取访问许可
        /// </summary>
        /// <returns></returns>
        public async Task<int> GetAccessPermissionAsync()
        {
            int issuccess = 0;
            try
            {
                GeolocationAccessStatus gas = await Geolocator.RequestAccessAsync();
                issuccess = ((gas == GeolocationAccessStatus.Allowed) ? 0 : 1);
            }
            catch
            {
                // Unlike CheckAccessPermissionAsync, an exception here also yields 1, so refusal
                // and failure look the same to the caller.
                issuccess = 1;
            }
            return issuccess;

        }

        /// <summary>
        /// 获取位置
        /// </summary>
        /// <returns></returns>
        public async Task<Geoposition> GetPosition()
        {

            try
            {
                // check to see if we have permission before getting the position
                if (await HasAccessPermissionAsync())
                {
                    // A new Geolocator is created for each call, and high accuracy is set before
                    // the single read below.
                    var locator = new Geolocator();
                    locator.DesiredAccuracy = PositionAccuracy.High;

                    Geoposition position = await locator.GetGeopositionAsync();
                    return position;
                }
                // Null covers both denied access and any exception, so callers cannot tell the two
                // apart from the result.
                return null;
            }
            catch
            {

                // if we throw then there is a problem so return null.
                return null;
            }
        }
    }
}
